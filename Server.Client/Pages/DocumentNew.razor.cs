/*
 * A Blazor page that starts a new document of the type named by the route code for the current
 * terminal. On start it checks the code, terminal and series, then loads document types and picks
 * the matching one. It loads in parallel the lists that type's operation needs, then builds a
 * DocumentModel in open status with the terminal's series and preset origin and destination
 * locations. Dialogs fill in the customer, supplier and origin order, all held in DocumentModel
 * and OriginDocument. Saving checks fields, copies the origin order's unfulfilled lines, stores
 * the document and opens it by barcode; printing locks the terminal instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Reporting;
using Server.Client.Dialogs;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.RequestFeatures;
using Shared.Common.Validators;
using Shared.Common.ValueObjects;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;
using Timer = System.Timers.Timer;

namespace Server.Client.Pages;

[Route("/Documents/{DocTypeCode}/new")]
public partial class DocumentNew : ComponentBase
{
    /// <summary>
    /// Matched against DocumentType.Code at start and built into every navigation URL; the value
    /// "SAI" also selects the printed footer text.
    /// </summary>
    [Parameter]
    public string? DocTypeCode { get; set; }

    /// <summary>
    /// Injected by the framework before OnInitializedAsync runs; each service is used only through
    /// the calls on this page.
    /// </summary>
    [Inject] private IVehicleService VehicleService { get; set; }
    [Inject] private ITerminalService TerminalService { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private ISupplierService SupplierService { get; set; }
    [Inject] private ISeriesService SeriesService { get; set; }
    [Inject] private IProductTypeService ProductTypeService { get; set; }
    [Inject] private IProductService ProductService { get; set; }
    [Inject] private IPackSpecProductService PackSpecProductService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private ILotTypeService LotTypeService { get; set; }
    [Inject] private ILotService LotService { get; set; }
    [Inject] private ILocationService LocationService { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private Server.Client.Services.LayoutService LayoutService { get; set; }
    [Inject] private IInventoryService InventoryService { get; set; }
    [Inject] private IHandlingUnitTypeService HandlingUnitTypeService { get; set; }
    [Inject] private IHandlingUnitService HandlingUnitService { get; set; }
    [Inject] private IEntityEventStore EntityEventStore { get; set; }
    [Inject] private IDriverService DriverService { get; set; }
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; }
    [Inject] private IDocumentStatusService DocumentStatusService { get; set; }
    [Inject] private IDocumentService DocumentService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private ICarrierService CarrierService { get; set; }

    /// <summary>
    /// One validator instance, reused by ValidateHeader on every save attempt.
    /// </summary>
    private DocumentValidator _documentValidator = new();

    /// <summary>
    /// Called with true once the start-up guards pass and with false in the finally block, so the
    /// loader is hidden on every exit path.
    /// </summary>
    [CascadingParameter(Name = "ChangeLoaderVisibility")]
    public Action<bool> ChangeLoaderVisibility { get; set; }

    /// <summary>
    /// Shows only the type description until a document number exists, then appends it: description
    /// "Entrada" and number "12" give "Entrada - 12".
    /// </summary>
    private string? DocumentTitle => string.IsNullOrEmpty(DocumentModel?.DocumentNo) ? DocumentType?.Description : $"{DocumentType?.Description} - {DocumentModel?.DocumentNo}";

    [CascadingParameter(Name = "OnTerminalSettingsClick")]
    public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

    [CascadingParameter(Name = "CurrentTerminal")]
    public required TerminalModel CurrentTerminal { get; set; }

    private bool isLoading;

    private DocumentType DocumentType;

    private DocumentModel DocumentModel;
    /// <summary>
    /// Set only by AddOrderAsync; when present, Save copies the order's open lines into the new
    /// document.
    /// </summary>
    private Document? OriginDocument;

    /// <summary>
    /// Maps each parent location to its child locations. Only locations whose Parent was loaded are
    /// kept, and the key is the Parent object of the first child in each group.
    /// </summary>
    public Dictionary<Location, List<Location>> OriginLocations { get; set; } = [];

    public Dictionary<Location, List<Location>> DestinationLocations { get; set; } = [];

    public List<Carrier> Carriers { get; set; } = [];

    public List<DocumentStatus> DocumentStatuses { get; set; } = [];
    public List<DocumentType> DocumentTypes { get; set; } = [];

    public List<Driver> Drivers { get; set; }  = [];

    /// <summary>
    /// A plain field rather than a property; SearchSupplier builds its filter from these ids.
    /// </summary>
    public List<ProductType> ProductTypes = [];
    public List<Vehicle> Vehicles { get; set; } = [];

    /// <summary>
    /// True only while the model has a series and no document number has been assigned yet.
    /// </summary>
    bool CanConfirm => DocumentModel is not null && DocumentModel.Series is not null && DocumentModel.DocumentNo == null;

    /// <summary>
    /// Looked up once at start and set as the new document's status.
    /// </summary>
    private DocumentStatus? openDocumentStatus;

    protected override async Task OnInitializedAsync()
    {
        // Each guard shows an error and navigates back before anything loads; the finally block
        // still runs on these early returns and hides the loader.
        try
        {
            if (string.IsNullOrEmpty(DocTypeCode)) 
            {
                Snackbar.Add("Erro interno: Tipo de documento não definido", Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
                GoBack();
                return;
            }

            if(CurrentTerminal is null)
            {
                Snackbar.Add("Erro interno: Terminal não definido", Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
                GoBack();
                return;
            }

            if (CurrentTerminal.Series is null)
            {
                Snackbar.Add("Erro interno: Serie não definida", Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
                GoBack();
                return;
            }

            isLoading = true;
            ChangeLoaderVisibility(true);

            // Types must be loaded first, because the chosen type's operation decides which lists
            // RefreshDataAsync fetches.
            await RefreshDocumentTypesAsync();
            // First throws when no type has this code; the catch below reports it and navigates
            // back.
            DocumentType = DocumentTypes.First(e => e.Code == DocTypeCode);
            await RefreshDataAsync(DocumentType);

            // Also throws when the loaded statuses have no open status, which ends in the same
            // catch.
            openDocumentStatus = DocumentStatuses.First(e => e.Code == DocumentStatus.Open);

            var model = new Document
            {
                DocumentType = DocumentType,
                Series = CurrentTerminal.Series!,
                DocumentStatus = openDocumentStatus
            };

            var documentModel = new DocumentModel(model);

            // Shipments preset the origin to the location whose Id equals the terminal's
            // LocationId, else the first loaded location, else null when none were loaded.
            if (documentModel.DocumentType.OperationType == OperationType.Outgoing)
            {
                var locations = OriginLocations.SelectMany(e => e.Value);
                documentModel.OriginLocation = locations.FirstOrDefault(e => e.Id == CurrentTerminal.LocationId) ?? locations.FirstOrDefault();
            }
            
            // Transfers preset the origin the same way, then load destinations relative to that
            // origin, so the destination list never includes the origin.
            if (documentModel.DocumentType.OperationType == OperationType.Internal || documentModel.DocumentType.OperationType == OperationType.External)
            {
                var locations = OriginLocations.SelectMany(e => e.Value);
                documentModel.OriginLocation = locations.FirstOrDefault(e => e.Id == CurrentTerminal.LocationId) ?? locations.FirstOrDefault();
                await RefreshDestinationLocationsAsync(DocumentType.OperationType, documentModel.OriginLocation);
            }

            // Receipts have no origin; destinations are loaded without one.
            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                await RefreshDestinationLocationsAsync(DocumentType.OperationType);
            }

            DocumentModel = documentModel;

            // Subscribed only after the presets are set, so those assignments do not trigger a
            // redraw through the handler.
            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;


            StateHasChanged();
        }
        catch (Exception e)
        {
            Snackbar.Add("Erro interno: " + e.Message, Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
            GoBack();
        }
        finally
        {
            isLoading = false;
            ChangeLoaderVisibility(false);
        }
    }

    /// <summary>
    /// Rebuilds the destination list from the model's current origin location; a failure is shown
    /// as a snackbar and the page stays open.
    /// </summary>
    public async Task OnDestinationLocationSelectedAsync(Location? destinationLocation)
    {
        try
        {
            await RefreshDestinationLocationsAsync(DocumentType.OperationType, DocumentModel.OriginLocation);
        }
        catch (Exception e)
        {
            Snackbar.Add("Erro interno : " + e.Message, Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
        }
    }

    private async Task RefreshDataAsync(DocumentType documentType)
    {
        // Statuses and product types are always loaded; the other lists depend on the operation.
        // Each task writes its own property, so running them together through Task.WhenAll does
        // not overlap writes.
        List<Task> tasks = [RefreshDocumentStatusesAsync(),  RefreshProductTypesAsync()];

        // Incoming: drivers and vehicles. Internal: origins. External: origins, drivers and
        // vehicles. Outgoing: origins and carriers.
        if (documentType.OperationType == OperationType.Incoming)
        {
            tasks.Add(RefreshDriversAsync());
            tasks.Add(RefreshVehiclesAsync());
        }

        if (documentType.OperationType == OperationType.Internal)
        {
            tasks.Add(RefreshOriginLocationsAsync());
        }

        if (documentType.OperationType == OperationType.External)
        {
            tasks.Add(RefreshOriginLocationsAsync());
            tasks.Add(RefreshDriversAsync());
            tasks.Add(RefreshVehiclesAsync());
        }

        if (documentType.OperationType == OperationType.Outgoing)
        {
            tasks.Add(RefreshOriginLocationsAsync());
            tasks.Add(RefreshCarriersAsync());
        }
        await Task.WhenAll(tasks);
    }

    private async Task RefreshOriginLocationsAsync()
    {
        // Asks for stocked locations under the terminal's location with Parent included, which the
        // grouping below needs.
        var allLocations = await LocationService.GetAllAsync(null, new LocationFilter() { HasStock = true, ParentId = CurrentTerminal.LocationId }, [nameof(Location.Parent)]);

        // Children A1 and A2 of parent A give one entry {A: [A1, A2]}; a location with no loaded
        // Parent is dropped.
        OriginLocations = allLocations
            .Where(e => e.Parent is not null)
            .GroupBy(e => e.ParentId)
            .ToDictionary(e => e.First().Parent!, e => e.ToList());
    }

    private async Task RefreshCarriersAsync()
    {
        Carriers = await CarrierService.GetAllAsync();
    }

    private async Task RefreshDocumentStatusesAsync()
    {
        DocumentStatuses = await DocumentStatusService.GetAllAsync();
    }

    private async Task RefreshDocumentTypesAsync()
    {
        DocumentTypes = await DocumentTypeService.GetAllAsync();
    }

    private async Task RefreshDriversAsync()
    {
        Drivers = await DriverService.GetAllAsync();
    }

    /// <summary>
    /// Builds DestinationLocations for the operation. The Incoming branch is tested before the
    /// null-origin check, so receipts get destinations without an origin, while every other
    /// operation gets an empty list until an origin exists.
    /// </summary>
    private async Task RefreshDestinationLocationsAsync(OperationType operationType, Location? originLocation = null)
    {
        if(operationType == OperationType.Incoming)
        {
            // Receipts can go to any active, stocked, non-root location under the terminal's
            // location.
            var locations = await LocationService.GetAllAsync(null, new LocationFilter
            {
                HasStock = true,
                IsRoot = false,
                IsActive = true,
                ParentId = CurrentTerminal.LocationId
            }, [nameof(Location.Parent)]);

            DestinationLocations = locations
                .Where(e => e.Parent is not null)
                .GroupBy(e => e.ParentId)
                .ToDictionary(e => e.First().Parent!, e => e.ToList());
        } 
        else if (originLocation is null )
        {
            DestinationLocations = [];
        }
        else if (operationType == OperationType.Internal )
        {
            // Internal moves stay under the origin's parent, with the origin itself excluded by
            // id.
            var locations = await LocationService.GetAllAsync(null, new LocationFilter
            {
                HasStock = true,
                IsRoot = false,
                IsActive = true,
                // Ignore the "from" location
                ExcludedIds = [originLocation.Id!.Value],
                ParentId = originLocation.ParentId
            }, [nameof(Location.Parent)]);

            DestinationLocations = locations
                .Where(e => e.Parent is not null)
                .GroupBy(e => e.ParentId)
                .ToDictionary(e => e.First().Parent!, e => e.ToList());
        }
        else if (operationType == OperationType.External )
        {
            // External moves load every active, stocked, non-root location and then keep only
            // those under a different parent than the origin's.
            var locations = await LocationService.GetAllAsync(null, new LocationFilter
            {
                HasStock = true,
                IsRoot = false,
                IsActive = true,
            }, [nameof(Location.Parent)]);

            DestinationLocations = locations
                .Where(e => e.Parent is not null && e.ParentId != originLocation.ParentId)
                .GroupBy(e => e.ParentId)
                .ToDictionary(e => e.First().Parent!, e => e.ToList());
        } 
        else
        {
            // Outgoing, and any other operation, has no destinations.
            DestinationLocations = [];
        }
    }

    private async Task RefreshVehiclesAsync()
    {
        Vehicles = await VehicleService.GetAllAsync();
    }

    private async Task RefreshProductTypesAsync()
    {
        ProductTypes = await ProductTypeService.GetAllAsync();
    }

    /// <summary>
    /// Prints the current header, then locks and deactivates the terminal and returns to the
    /// terminal home page. A null ScaleModel throws at the printer setup and is reported through
    /// the message box in the catch.
    /// </summary>
    private async Task PrintDocumentHeader()
    {
        try
        {
            // The busy indicator is scoped by this using, so it ends on the early return and on
            // exceptions too.
            using var _ = LayoutService.BeginBusy();

            IEnumerable<DocumentReportData> reportDatas = [];

            // The footer is a static field on ReportRunner, so it is set before each run.
            Shared.Entities.ReportRunner.footerText = DocTypeCode == "SAI" ? "Aguarde, será chamado para proceder à entrega." :  "Obrigado e boa compra.";
            var printer = new PrinterConfiguration
            {
                PrinterPath = CurrentTerminal.ScaleModel!.DocumentPrinter,
                PrinterCommand = CurrentTerminal.ScaleModel!.DocumentPrinterType,
            };


            if (DocumentModel is null) return;

            // Works on a clone of the model's entity; the DateCreated stamp below goes onto that
            // clone.
            var documentToPrint = CloneFactory.GetClone(DocumentModel.GetEntity());

            // The terminal is reloaded with its Location included for the report, and this loaded
            // instance is the one later locked and saved.
            var terminal = await TerminalService.FindByIdAsync(CurrentTerminal.Id!.Value, new QueryStringParameters()
            {
                Includes = [nameof(CurrentTerminal.Location)],
            });

            documentToPrint.DateCreated = DateTime.UtcNow;

            // The report gets exactly one entry: this document with its lines.
            reportDatas = reportDatas.Append(new DocumentReportData()
            {
                Terminal = terminal,
                User = CurrentTerminal.UserName,
                Document = documentToPrint,
                DocumentLines = documentToPrint.DocumentLines.ToList()
            });

            // Prepare report data
            var report = new DocumentReportCsharp(reportDatas, (1,1));

            // A printer is passed only when the type asks for at least one printing; otherwise
            // null is passed.
            await ReportRunner.RunReportAsync(report, useAmountSummary: false, printer: DocumentType.NumberOfPrintings > 0 ? printer : null);

            // After the report runs, the terminal is set locked and inactive, and the change is
            // saved with the given reason text.
            terminal.Locked = true;
            terminal.Active = false;

            await TerminalService.UpdateAsync(terminal, "Printed the document by not labelled product inbound scan, position locked");

            // Waits 2.5 seconds before leaving the page.
            await Task.Delay(2500);

            GoToTerminal();


        }
        catch (Exception e)
        {
            // The message box is started without being awaited.
            _ = DialogService.ShowMessageBoxAsync("Erro", $"Erro : {e.Message}", "OK");
        }
    }

    private async Task SaveAsync()
    {
        // Field checks come first; Save runs only when they pass.
        if (ValidateFields() is false) return;

        var id = await Save();

        // A null id means Save already reported the problem or had no model.
        if (id is null) return;

        // The saved document is reloaded to get its Barcode, which forms the scan-terminal URL.
        var result = await DocumentService.FindByIdAsync(id.Value);

        NavigationManager.NavigateTo($"/scan-terminal/Documents/{DocTypeCode}/{result.Barcode}");
    }

    /// <summary>
    /// Returns the saved document's id, or null on no model, a failed header check or any
    /// exception, which is shown to the user before returning null.
    /// </summary>
    private async Task<Guid?> Save()
    {
        try
        {
            if (DocumentModel is null) return null;

            using IDisposable layoutBusyDisposable = LayoutService.BeginBusy();

            // The entity is cloned, so the date, the line list and the copied lines are added to
            // the clone.
            var document = CloneFactory.GetClone(DocumentModel.GetEntity());
            // DateTime.Today is the local date with no time part.
            document.Date = DateTime.Today;

            // Guarantees a list for the origin lines to be added to.
            if (document.DocumentLines == null) document.DocumentLines = [];

            // This validation is run here because it needs to only run once,
            if (!ValidateHeader(document)) return null;

            if (OriginDocument is not null)
            {
                // Get full document
                var orderDocument = await DocumentService.FindByIdAsync(OriginDocument.Id!.Value, DocumentUtil.DocumentIncludes);

                // A missing origin document becomes an exception reported by the catch below.
                var originDocument = orderDocument ?? throw new Exception("Documento origem nao encontrado");

                var fulfilledQuantities = new Dictionary<Guid, decimal>();

                // Fulfilled quantities are fetched only for an origin of type ECId; for any other
                // type the dictionary stays empty and every line counts as fully open.
                if (originDocument.DocumentTypeId == DocumentType.ECId)
                {
                    // Validate not fulfilled
                    fulfilledQuantities = await DocumentService.GetFulfilledQuantitiesAsync([originDocument.Id!.Value]);
                }

                // Copied lines are numbered from 1 in origin order; skipped lines use no number.
                var lineNumber = 1;

                foreach (var documentLine in originDocument.DocumentLines)
                {
                    // Open quantity is Quantity minus what is fulfilled: 10 ordered with 4
                    // fulfilled leaves 6 and the line is copied; with 10 fulfilled it leaves 0 and
                    // the line is skipped.
                    if (documentLine.Quantity - (fulfilledQuantities.TryGetValue(documentLine.Id!.Value, out var value) ? value : 0) <= 0) continue;

                    // OrderedQuantity takes the line's full Quantity (10 in the example, not the
                    // open 6), and Quantity starts at 0 for the new document.
                    documentLine.OrderedQuantity = documentLine.Quantity;
                    documentLine.Quantity = 0;
                    documentLine.OriginDocumentId = originDocument.Id;
                    documentLine.OriginDocumentLineNumber = documentLine.LineNumber;
                    documentLine.LineNumber = lineNumber;
                    // The old Id is kept as the origin line reference before Id is cleared, so the
                    // line is stored as a new row.
                    documentLine.OriginDocumentLineId = documentLine.Id;
                    documentLine.Id = null;
                    document.DocumentLines.Add(documentLine);
                    lineNumber++;
                }
            }

            return await DocumentService.SaveDocumentAsync(document);

        }
        catch (Exception e)
        {
           // Logs message and stack trace to the browser console through JS interop.
           await JSRuntime.InvokeVoidAsync("console.error", $"[Save Error] {e.Message}\n{e.StackTrace}");
            // Walk the inner exceptions
            var sb = new StringBuilder();
            Exception? currentException = e;
            // Collects the message of each exception in the chain, outermost first, one per line.
            while (currentException != null)
            {
                sb.AppendLine(currentException.Message);
                currentException = currentException.InnerException;
            }

           await DialogService.ShowMessageBoxAsync("Erro", $"Erro: {sb}", "OK");
        }

        return null;
    }

    private async Task SearchCustomer()
    {
        // The dialog loads customer addresses and offers a pending-orders filter.
        var parameters = new DialogParameters<CustomerSearchDialog>();
        parameters.Add(o => o.Includes, [nameof(Customer.CustomerAddresses)]);
        parameters.Add(o => o.ShowHasPendingOrdersFilter, true);

        var dialogResult = await (await DialogService.ShowAsync<CustomerSearchDialog>(null, parameters, new DialogOptions()
        {
            FullScreen = true,
         })).Result;

        // Picking the customer that is already set leaves the model untouched.
        if(dialogResult is not null && dialogResult.Data is Customer customer && DocumentModel.Customer?.Id != customer.Id)
        {
            DocumentModel.Customer = new CustomerModel(customer);
        }

        
    }

    /// <summary>
    /// Only "EX" and "RM" types open a search; for any other code nothing happens.
    /// </summary>
    private async Task AddOrderAsync()
    {
        var options = new DialogOptions() {
            FullScreen = true,
        };

        if(DocumentType.Code == "EX")
        {
            var parameters = new DialogParameters<DocumentECSearchDialog>();
            // Orders are searched for the current customer, which may be null.
            parameters.Add(o => o.Customer, DocumentModel.Customer?.GetEntity());

            var dialogResult = await (await DialogService.ShowAsync<DocumentECSearchDialog>(null, parameters, options)).Result;
            if (dialogResult is not null && dialogResult.Data is Document document)
            {
                // Choosing an order replaces the customer and its reference with the order's.
                OriginDocument = document;
                DocumentModel.Customer = new CustomerModel(OriginDocument!.Customer);
                DocumentModel.CustomerDocumentReference = OriginDocument.CustomerDocumentReference;
            }
        }

        if (DocumentType.Code == "RM")
        {
            var parameters = new DialogParameters<DocumentRMSearchDialog>();
            // Orders are searched for the current supplier, which may be null.
            parameters.Add(o => o.Supplier, DocumentModel.Supplier);

            var dialogResult = await (await DialogService.ShowAsync<DocumentRMSearchDialog>(null, parameters, options)).Result;
            if (dialogResult is not null && dialogResult.Data is Document document)
            {
                OriginDocument = document;
                DocumentModel.Supplier = OriginDocument.Supplier;
                DocumentModel.SupplierDocumentReference = OriginDocument.SupplierDocumentReference;
            }
        }
    }

    private async Task SearchSupplier()
    {
        var options = new DialogOptions() {
            FullScreen = true,
        };

        // Limits the supplier search to the product types loaded at start.
        var supplierFilter = new SupplierFilter()
        {
            ProductTypeIds = ProductTypes.Select(e => e.Id!.Value).ToList()
        };

        var parameters = new DialogParameters<SupplierSearchDialog>();
        parameters.Add(o => o.SupplierFilter, supplierFilter);

        var dialogResult = await (await DialogService.ShowAsync<SupplierSearchDialog>(null, parameters, options)).Result;

        if (dialogResult is not null && dialogResult.Data is Supplier supplier)
        {
            string[] includes = [nameof(Supplier.SupplierProductTypes), nameof(Supplier.EggProducerSites)];

            // The chosen supplier is reloaded with its product types and egg producer sites before
            // it goes on the model.
            var supplierWithIncludes = await SupplierService.FindByIdAsync(supplier.Id!.Value, includes);


            DocumentModel.Supplier = supplierWithIncludes;
        }

        
    }

    /// <summary>
    /// The page redraws on every model change so the title and CanConfirm follow the model.
    /// </summary>
    private void DocumentModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        StateHasChanged();
    }

    /// <summary>
    /// The header fields the operation type needs: an origin where stock leaves, a destination
    /// where it arrives, a customer for shipments and a supplier for receipts.
    /// </summary>
    private bool ValidateFields()
    {
        // Checks stop at the first missing field, so only one warning shows at a time: an Internal
        // document missing both locations reports only the origin.
        var operationType = DocumentModel.DocumentType.OperationType;
        if (operationType != OperationType.Incoming && DocumentModel.OriginLocation == null)
        {
            Snackbar.Add("Local de origem não definido", Severity.Warning);
            return false;
        }
        if (operationType != OperationType.Outgoing && DocumentModel.DestinationLocation == null)
        {
            Snackbar.Add("Local de destino não definido", Severity.Warning);
            return false;
        }
        if (operationType == OperationType.Outgoing && DocumentModel.Customer == null)
        {
            Snackbar.Add("Cliente não definido", Severity.Warning);
            return false;
        }
        if (operationType == OperationType.Incoming && DocumentModel.Supplier == null)
        {
            Snackbar.Add("Fornecedor não definido", Severity.Warning);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shows every rule the header breaks; the document is saved only when there are none.
    /// </summary>
    private bool ValidateHeader(Document document)
    {
        // Duplicates are allowed, so every error message gets its own snackbar even when texts
        // repeat.
        var result = _documentValidator.Validate(document);
        foreach (var error in result.Errors)
        {
            Snackbar.Add(error.ErrorMessage, Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
        }
        return result.IsValid;
    }

    private void GoBack()
    {
        // Returns to the list for this document type, or to the terminal root when no type code
        // was given.
        NavigationManager.NavigateTo(string.IsNullOrEmpty(DocTypeCode) ? "/scan-terminal/" : $"/scan-terminal/Documents/{DocTypeCode}");
    }

    /// <summary>
    /// Back to the terminal's home page, which reflects the terminal's new (locked) state.
    /// </summary>
    private void GoToTerminal()
    {
        NavigationManager.NavigateTo("/scan-terminal/");
    }
}
