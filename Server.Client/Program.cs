/*
 * Starts the WebAssembly client by mounting the root components, registering services through
 * AddServices and building the host. It then publishes the host's service provider on
 * ServiceLocator before running. Exceptions raised through the AppDomain event, and any that
 * escape RunAsync, are written to the console with only their message. AddServices registers the
 * UI libraries, local storage and a memory cache, then the API-backed implementations of the
 * shared service interfaces. Most of these are transient, while the hub, API client, print server,
 * cache, event store, layout and app helper services are singletons shared across the app.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using MudExtensions.Services;
using Reporting.Interfaces;
using Server.Client.Lib;
using Server.Client.Services;
using Shared.Client.Interfaces;
using Shared.Client.Network;
using Shared.Client.Services;
using Shared.Common.Caching;
using Shared.Common.Services;
using Shared.DI.Infrastructure;
using Shared.Events.Interfaces;
using Shared.Events.Services;
using Shared.Interfaces;
using Shared.Services;
namespace Server.Client
{
    static class Program
    {
        static async Task Main(string[] args)
        {
            WebAssemblyHostBuilder builder = WebAssemblyHostBuilder.CreateDefault(args);
            // App mounts on the element with id app, and HeadOutlet appends to the head element's
            // content.
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            AddServices(builder.Services);
            var host = builder.Build();

            // Only the message is written; an exception object that is not an Exception prints an
            // empty message.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Console.WriteLine($"Caught exception: {(e.ExceptionObject as Exception)?.Message}");
            };

            // Set before RunAsync because RunAsync does not return while the app runs, so anything
            // resolving services through ServiceLocator needs the provider in place first.
            ServiceLocator.ServiceProvider = host.Services;
            try
            {
                await host.RunAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Caught exception: {ex.Message}");
            }
        }

        /// <summary>Registers the app's services; the tests wire the client through this too.</summary>
        internal static void AddServices(IServiceCollection services)
        {
            #region Mud Blazor

            // Registers MudBlazor's services, among them the IDialogService that the components
            // inject.
            services.AddMudServices();
            services.AddMudExtensions();
            services.AddBlazoredLocalStorage();
            services.AddMemoryCache();

            #endregion

            // Registro de serviços
            #region API Services
            services.AddTransient<ICarrierService, ApiCarrierService>();
            services.AddTransient<ICompanyService, ApiCompanyService>();
            services.AddTransient<ICustomerService, ApiCustomerService>();
            services.AddTransient<IDiagnosticsService, ApiDiagnosticsService>();
            services.AddTransient<IDocumentService, ApiDocumentService>();
            services.AddTransient<IDocumentLeaseStore, ApiDocumentLeaseStore>();
            services.AddTransient<IDocumentStatusService, ApiDocumentStatusService>();
            services.AddTransient<IDocumentTypeService, ApiDocumentTypeService>();
            services.AddTransient<IDocumentTypeDocumentStatusMappingService, ApiDocumentTypeDocumentStatusMappingService>();
            services.AddTransient<IDriverService, ApiDriverService>();
            services.AddSingleton<IEntityEventStore, EntityEventStore>();
            services.AddTransient<IGS1Encoder, JsGS1Encoder>();
            services.AddTransient<IHandlingUnitService, ApiHandlingUnitService>();
            services.AddTransient<IHandlingUnitTypeService, ApiHandlingUnitTypeService>();
            services.AddTransient<IInventoryService, ApiInventoryService>();
            services.AddTransient<ILocationService, ApiLocationService>();
            services.AddTransient<ILotService, ApiLotService>();
            services.AddTransient<ILotTypeService, ApiLotTypeService>();
            services.AddTransient<IOfflineShipmentService, ApiOfflineShipmentService>();
            services.AddTransient<IPackSpecService, ApiPackSpecService>();
            services.AddTransient<IPackSpecProductService, ApiPackSpecProductService>();
            services.AddTransient<IProductService, ApiProductService>();
            services.AddTransient<IProductTypeService, ApiProductTypeService>();
            services.AddTransient<IProductionRunService, ApiProductionRunService>();
            // Registered by class only, so consumers must ask for ProductionReplenishmentService
            // and ApiReleaseService themselves rather than through an interface.
            services.AddTransient<ProductionReplenishmentService>();
            services.AddTransient<ApiReleaseService>();
            services.AddTransient<IReportFileService, ApiReportFileService>();
            services.AddTransient<ISeriesService, ApiSeriesService>();
            services.AddTransient<StockMovementHelperService, StockMovementHelperService>();
            services.AddTransient<ISequenceCounterService, ApiSequenceCounterService>();
            // The API services are transient, so anything they need to keep between resolutions
            // must live in singletons like this cache.
            services.AddSingleton<IServiceCache, MemoryServiceCache>();
            services.AddTransient<ITerminalService, ApiTerminalService>();
            services.AddTransient<ITerminalPrinterService, ApiTerminalPrinterService>();
            services.AddTransient<IUOMService, ApiUOMService>();
            services.AddTransient<IVehicleService, ApiVehicleService>();
            services.AddTransient<BarcodeProcessor, BarcodeProcessor>();
            services.AddSingleton<ApiHubService, ApiHubService>();
            services.AddSingleton<ApiPrintServerService, ApiPrintServerService>();
            services.AddSingleton<IApiHubClient, ApiHubClient>();
            // One ApiClient serves the whole app, so LayoutService, also a singleton, reads the
            // same SyncId as every other consumer.
            services.AddSingleton<IApiClient, ApiClient>();
            services.AddSingleton<LayoutService, LayoutService>();
            // The factory ignores the provider and returns the static Instance, so injected and
            // static access reach the same object.
            services.AddSingleton<IAppHelperService, AppHelperService>(sp => AppHelperService.Instance);

            services.AddTransient<ISupplierService, ApiSupplierService>();

            #endregion
        }
    }
}
