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
            // Services must all be registered before Build; the container is fixed afterwards.
            WebAssemblyHostBuilder builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            #region Mud Blazor

            builder.Services.AddMudServices();
            builder.Services.AddMudExtensions();
            builder.Services.AddBlazoredLocalStorage();
            builder.Services.AddMemoryCache();

            #endregion

            // Registro de serviços
            #region API Services
            builder.Services.AddTransient<ICarrierService, ApiCarrierService>();
            builder.Services.AddTransient<ICompanyService, ApiCompanyService>();
            builder.Services.AddTransient<ICustomerService, ApiCustomerService>();
            builder.Services.AddTransient<IDiagnosticsService, ApiDiagnosticsService>();
            builder.Services.AddTransient<IDocumentService, ApiDocumentService>();
            builder.Services.AddTransient<IDocumentLeaseStore, ApiDocumentLeaseStore>();
            builder.Services.AddTransient<IDocumentStatusService, ApiDocumentStatusService>();
            builder.Services.AddTransient<IDocumentTypeService, ApiDocumentTypeService>();
            builder.Services.AddTransient<IDocumentTypeDocumentStatusMappingService, ApiDocumentTypeDocumentStatusMappingService>();
            builder.Services.AddTransient<IDriverService, ApiDriverService>();
            // Singletons live for the whole browser session, so state kept here is shared by every
            // page and component.
            builder.Services.AddSingleton<IEntityEventStore, EntityEventStore>();
            builder.Services.AddTransient<IGS1Encoder, JsGS1Encoder>();
            builder.Services.AddTransient<IHandlingUnitService, ApiHandlingUnitService>();
            builder.Services.AddTransient<IHandlingUnitTypeService, ApiHandlingUnitTypeService>();
            builder.Services.AddTransient<IInventoryService, ApiInventoryService>();
            builder.Services.AddTransient<ILocationService, ApiLocationService>();
            builder.Services.AddTransient<ILotService, ApiLotService>();
            builder.Services.AddTransient<ILotTypeService, ApiLotTypeService>();
            builder.Services.AddTransient<IOfflineShipmentService, ApiOfflineShipmentService>();
            builder.Services.AddTransient<IPackSpecService, ApiPackSpecService>();
            builder.Services.AddTransient<IPackSpecProductService, ApiPackSpecProductService>();
            builder.Services.AddTransient<IProductService, ApiProductService>();
            builder.Services.AddTransient<IProductTypeService, ApiProductTypeService>();
            builder.Services.AddTransient<IProductionRunService, ApiProductionRunService>();
            builder.Services.AddTransient<ProductionReplenishmentService>();
            builder.Services.AddTransient<ApiReleaseService>();
            builder.Services.AddTransient<IReportFileService, ApiReportFileService>();
            builder.Services.AddTransient<ISeriesService, ApiSeriesService>();
            builder.Services.AddTransient<StockMovementHelperService, StockMovementHelperService>();
            builder.Services.AddTransient<ISequenceCounterService, ApiSequenceCounterService>();
            // Singleton so cached entries survive across the transient API services that use it.
            builder.Services.AddSingleton<IServiceCache, MemoryServiceCache>();
            builder.Services.AddTransient<ITerminalService, ApiTerminalService>();
            builder.Services.AddTransient<ITerminalPrinterService, ApiTerminalPrinterService>();
            builder.Services.AddTransient<IUOMService, ApiUOMService>();
            builder.Services.AddTransient<IVehicleService, ApiVehicleService>();
            builder.Services.AddTransient<BarcodeProcessor, BarcodeProcessor>();
            // The hub, print server and API clients are single instances so one connection and
            // client state are shared app-wide.
            builder.Services.AddSingleton<ApiHubService, ApiHubService>();
            builder.Services.AddSingleton<ApiPrintServerService, ApiPrintServerService>();
            builder.Services.AddSingleton<IApiHubClient, ApiHubClient>();
            builder.Services.AddSingleton<IApiClient, ApiClient>();
            builder.Services.AddSingleton<LayoutService, LayoutService>();
            // Resolves to the static instance instead of constructing one, so the container and
            // direct callers share the same object.
            builder.Services.AddSingleton<IAppHelperService, AppHelperService>(sp => AppHelperService.Instance);

            builder.Services.AddTransient<ISupplierService, ApiSupplierService>();




            #endregion
            var host = builder.Build();

            // Only logs the message; unhandled exceptions are written to the browser console and
            // not otherwise handled here.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Console.WriteLine($"Caught exception: {(e.ExceptionObject as Exception)?.Message}");
            };

            // Set before RunAsync so code resolving services through the locator works from the
            // first render.
            ServiceLocator.ServiceProvider = host.Services;
            try
            {
                // Any exception escaping the host run is logged to the console rather than
                // rethrown.
                await host.RunAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Caught exception: {ex.Message}");
            }
        }
    }
}
