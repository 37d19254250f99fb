/*
 * Edits one offline shipment, found by the barcode in the route, on a scan terminal. The page
 * loads the shipment into an OfflineShipmentModel and lets the user add product allocations by
 * scanning or searching. It can pack allocations into pallets with new SSCC codes, and it can
 * save, close or cancel the shipment. Scanned text arrives through the layout's OnTextInputAction
 * event, passes a one-at-a-time guard into ProcessBarcodeAsync, and ends in LoadProductAsync or in
 * an update of the selected line's last allocation. Every save path goes through SaveAsync, which
 * validates a clone of the model's entity and returns the saved id or null, and each caller stops
 * on null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Dialogs;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Common.Validators;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;
using System.Text;
using CloneExtensions;
using Server.Client.Components;
using Server.Client.Services;

namespace Server.Client.Pages;

[Route("/offline-shipments/{Barcode}")]
public partial class OfflineShipmentEdit : ComponentBase, IAsyncDisposable
{
    // Stored parameters
    private Company? _company;
    /// <summary>
    /// One validator instance is reused for every header check in ValidateHeader.
    /// </summary>
    private OfflineShipmentValidator _offlineShipmentValidator = new();

    // Protection State
    private int _isProcessingBarcode;
    /// <summary>
    /// The barcode the current model was loaded for. OnParametersSetAsync compares against it to
    /// skip reloads.
    /// </summary>
    private string? _loadedBarcode;
    // --- Dependency Injections
    [Parameter] public string? Barcode { get; set; }

    /// <summary>
    /// The page calls this with a non-null assertion, so the layout must cascade it before a
    /// barcode is loaded.
    /// </summary>
    [CascadingParameter(Name = "ChangeLoaderVisibility")]
    public Action<bool>? ChangeLoaderVisibility { get; set; }

    [CascadingParameter(Name = "OnTerminalSettingsClick")]
    public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

    /// <summary>
    /// Supplies the series check at load time, the document print options and the pallet label
    /// printer settings used when printing.
    /// </summary>
    [CascadingParameter(Name = "CurrentTerminal")]
    public required TerminalModel CurrentTerminal { get; set; }

    [Inject] private BarcodeProcessor BarcodeProcessor { get; set; } = null!;
    [Inject] private ITerminalService TerminalService { get; set; } = null!;
    [Inject] private MudBlazor.ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ISeriesService SeriesService { get; set; } = null!;
    [Inject] private ISequenceCounterService SequenceCounterService { get; set; } = null!;
    [Inject] private IProductService ProductService { get; set; } = null!;
    [Inject] private IOfflineShipmentService OfflineShipmentService { get; set; } = null!;
    [Inject] private Server.Client.Services.LayoutService LayoutService { get; set; } = null!;
    [Inject] private IInventoryService InventoryService { get; set; } = null!;
    [Inject] private IEntityEventStore EntityEventStore { get; set; } = null!;
    [Inject] private IDocumentService DocumentService { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IDiagnosticsService DiagnosticsService { get; set; } = null!;
    [Inject] private ICompanyService CompanyService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private ApiPrintServerService ApiPrintServerService { get; set; } = null!;

    // --- State
    private bool isLoading = false;
    /// <summary>
    /// Null until a shipment is loaded. Many members below assert it non-null and so may only run
    /// once loading has succeeded.
    /// </summary>
    private OfflineShipmentModel? offlineShipmentModel;
    /// <summary>
    /// The line that scans of a bare lot code write to. Its last allocation receives the lot and
    /// quantity in ProcessBarcodeAsync.
    /// </summary>
    private OfflineShipmentLineModel? selectedLine;
    private List<EggProductionSystem> EggProductionSystems = [];

    // Stored actions
    private Func<string, Task>? _dialogTextInputHandler; // action to execute when handles text input
    /// <summary>
    /// Holds the same delegate instance that was registered, so UnregisterHandler can remove it
    /// later.
    /// </summary>
    private Action<EntityUpdatedEvent<OfflineShipment, Guid>>? _offlineShipmentUpdatedHandler; // kept to be unregistered

    // --- UI Rules
    // Header
    private string Title => offlineShipmentModel == null ? "Documento" : "Documento " + offlineShipmentModel?.OfflineShipmentNumber;
    /// <summary>
    /// 0 when no shipment is loaded.
    /// </summary>
    private int LineCount => offlineShipmentModel?.OfflineShipmentLines.Count ?? 0;
    private bool DocIsNull => offlineShipmentModel == null;

    // --- Helpers
    private string DocumentTitle
    {
        get
        {
            // A loaded shipment without a shipment number still shows the plain "Documento" title.
            if (offlineShipmentModel?.OfflineShipmentNumber == null)
                return "Documento";

            // Built from series and sequence, e.g. series "EX" with sequence 12 gives "EX-12".
            return offlineShipmentModel.SeriesCode + "-" + offlineShipmentModel.SequenceNumber;
        }
    }

    /// <summary>
    /// Hidden in view mode and once the shipment is closed (CL) or cancelled (CA). It assumes a
    /// model is loaded.
    /// </summary>
    private bool ShowSaveAndClose => !isViewMode && offlineShipmentModel!.OfflineShipmentStatusCode != OfflineShipmentStatusCode.CL && offlineShipmentModel.OfflineShipmentStatusCode != OfflineShipmentStatusCode.CA;
    /// <summary>
    /// Same rule as ShowSaveAndClose, so both actions appear and disappear together.
    /// </summary>
    private bool ShowCancelDocument =>
        !isViewMode && offlineShipmentModel!.OfflineShipmentStatusCode != OfflineShipmentStatusCode.CL && offlineShipmentModel.OfflineShipmentStatusCode != OfflineShipmentStatusCode.CA;
    private bool isViewMode => LayoutService.IsViewMode;
    private string OperationDescription
    {
        get
        {
            // Any status other than CL, including when no model is loaded, shows the informative
            // text with the current status.
            if (offlineShipmentModel?.OfflineShipmentStatusCode != OfflineShipmentStatusCode.CL)
                return $"Estado Informativo do Documento ({offlineShipmentModel?.Status}).";

            return "Documento Finalizado";
        }
    }

    /// <summary>
    /// Runs the load sequence once per barcode. It validates the barcode and the terminal, shows
    /// the loader, initialises barcode parsing, loads the company needed later for SSCC codes,
    /// hooks text input, loads the shipment and, in view mode only, hooks shipment updates.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // The layout passes its cascading values again on every render it does (the loader call
        // below causes one), so the shipment is loaded only when the barcode changes.
        if (Barcode == _loadedBarcode)
            return;
        // Recorded before the checks below, so a barcode that fails them is not retried on the
        // next parameter set.
        _loadedBarcode = Barcode;

        // Each failed precondition shows a persistent error and navigates back to the list without
        // touching the loader.
        if (string.IsNullOrEmpty(Barcode))
        {
            Snackbar.Add("Erro interno: Referencia vazia", Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
            GoBack();

            return;
        }

        if (CurrentTerminal == null)
        {
            Snackbar.Add("Erro interno: Terminal não definido", Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
            GoBack();

            return;
        }

        if (CurrentTerminal.Series == null)
        {
            Snackbar.Add("Erro interno: Serie não definida", Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
            GoBack();

            return;
        }

        // The loader is shown only after all the checks have passed, and is hidden again at the
        // end of this method.
        isLoading = true;
        ChangeLoaderVisibility!.Invoke(true);

        // Barcode parsing must be initialised before any scan reaches ProcessBarcodeAsync.
        await BarcodeProcessor.InitializeAsync();

        // Kept for TryCreateSsccCodeAsync, which needs the company to build SSCC codes when
        // pallets are packed.
        _company = await CompanyService.GetAsync();

        // Subscribed here and removed in DisposeAsync; removed first so a new barcode does not add
        // the handler again.
        LayoutService.OnTextInputAction -= HandleTextInputAction;
        LayoutService.OnTextInputAction += HandleTextInputAction;

        // If the shipment is not found, the core loader navigates back, but the rest of this
        // method still runs.
        await LoadDocumentAsync(Barcode);

        // Only view mode reloads when the shipment on screen is updated elsewhere. The reload is
        // marshalled back through InvokeAsync onto the renderer. Like the text input handler, the
        // handler is removed first and again in DisposeAsync.
        EntityEventStore.UnregisterHandler(_offlineShipmentUpdatedHandler!);
        if (isViewMode)
        {
            EntityEventStore.RegisterHandler<EntityUpdatedEvent<OfflineShipment, Guid>>(_offlineShipmentUpdatedHandler = evt =>
            {
                // Events for any other shipment are ignored. The Id on screen is compared, not the
                // barcode.
                if (evt.Entity.Id != offlineShipmentModel?.Id)
                    return;

                Task.Run(() => InvokeAsync(async () =>
                {
                    // Reloads by id rather than barcode, and passes false so the reloaded model is
                    // not marked locked.
                    await LoadOfflineShipmentAsync(evt.Entity.Id!.Value, false);

                    Snackbar.Add("Encomenda aberta foi atualizada", Severity.Warning, options =>
                    {
                        options.VisibleStateDuration = 10000;
                        options.ShowCloseIcon = true;
                        options.RequireInteraction = true;
                    });
                }));
            });
        }

        isLoading = false;
        ChangeLoaderVisibility!.Invoke(false);
    }

    /// <summary>
    /// Looks the shipment up by its barcode and hands that lookup to the shared core loader.
    /// </summary>
    private async Task LoadDocumentAsync(string barcode, bool isLocked = false)
    {
        async Task<OfflineShipment?> loadOfflineShipmentFunc()
        {
            return await OfflineShipmentService.FindByBarcodeAsync(barcode, OfflineShipmentUtil.Includes);
        }

        await LoadOfflineShipmentAsyncCore(loadOfflineShipmentFunc, isLocked);
    }

    /// <summary>
    /// Looks the shipment up by id. Save, PackLines and the update handler use this after a save or
    /// change.
    /// </summary>
    private async Task LoadOfflineShipmentAsync(Guid id, bool isLocked)
    {
        async Task<OfflineShipment?> loadOfflineShipmentFunc()
        {
            return await OfflineShipmentService.FindByIdAsync(id, OfflineShipmentUtil.Includes);
        }

        await LoadOfflineShipmentAsyncCore(loadOfflineShipmentFunc, isLocked);
    }

    /// <summary>
    /// Shared by both lookups. It runs the given fetch, wraps the entity in a new model, replaces
    /// the current model and re-renders. A missing shipment shows an error and navigates back,
    /// leaving the old model in place.
    /// </summary>
    private async Task LoadOfflineShipmentAsyncCore(Func<Task<OfflineShipment?>> loadOfflineShipmentFunc, bool isLocked = false)
    {
        OfflineShipment? offlineShipment = await loadOfflineShipmentFunc();

        if (offlineShipment == null)
        {
            Snackbar.Add("Erro interno: Documento não encontrado", Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
            GoBack();

            return;
        }

        OfflineShipmentModel model = new(offlineShipment);
        // IsLocked is only written when true; otherwise the model keeps whatever its constructor
        // set.
        if (isLocked)
            model.IsLocked = isLocked;

        offlineShipmentModel = model;

        StateHasChanged();
    }

    /// <summary>
    /// Closes the shipment. It asks first if any line is short, saves with status CL, prints the
    /// document, then goes back to the list.
    /// </summary>
    private async Task SaveAndClose()
    {
        if (offlineShipmentModel == null)
            return;

        // A line is short when Quantity is below OrderedQuantity, e.g. ordered 10 and shipped 8.
        // Lines with no order (0) never trigger the question.
        if (!offlineShipmentModel.OfflineShipmentLines.All(l => l.Quantity >= l.OrderedQuantity))
        {
            bool? confirm = await DialogService.ShowMessageBoxAsync("Atenção!",
                    "O documento não foi totalmente satisfeito!\nTem a certeza que quer fechar o documento?",
                    yesText: "Sim",
                    noText: "Não");

            // Closing the message box without choosing counts as "No".
            if (confirm == null || !confirm.Value)
                return;
        }

        Guid? savedId = await SaveAsync(OfflineShipmentStatusCode.CL);
        if (savedId == null)
            return;

        // Printing runs only after a successful save. Print problems are reported but do not stop
        // the close.
        await TryPrintDocument(savedId.Value);

        Snackbar.Add("Documento Finalizado!", Severity.Success, options =>
        {
            options.VisibleStateDuration = 10000;
            options.ShowCloseIcon = true;
            options.RequireInteraction = true;
        });

        GoBack();
    }

    /// <summary>
    /// Cancels after confirmation by saving with status CA. Unlike closing, no document is printed.
    /// </summary>
    private async Task CancelDocument()
    {
        if (offlineShipmentModel == null)
            return;

        bool? confirm = await DialogService.ShowMessageBoxAsync("Cancelar Documento",
                "Tem a certeza que quer cancelar o documento?",
                yesText: "Sim",
                noText: "Não");

        // Only an explicit "Yes" proceeds; "No" or a dismissed box does nothing.
        if (confirm != null && confirm == true)
        {
            Guid? savedId = await SaveAsync(OfflineShipmentStatusCode.CA);
            if (savedId == null)
                return;

            Snackbar.Add("Documento Cancelado!", Severity.Success, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });

            GoBack();
        }
    }

    /// <summary>
    /// Saves without changing the status, then reloads the saved shipment so the screen shows what
    /// was stored.
    /// </summary>
    private async Task Save()
    {
        if (offlineShipmentModel == null)
            return;

        Guid? savedId = await SaveAsync();
        if (savedId == null)
            return;

        await LoadOfflineShipmentAsync(savedId.Value, false);

        Snackbar.Add("Documento Atualizado!", Severity.Success, options =>
        {
            options.VisibleStateDuration = 10000;
            options.ShowCloseIcon = true;
            options.RequireInteraction = true;
        });
    }

    /// <summary>
    /// Prepares, validates and saves the shipment, returning the saved id or null. Null means there
    /// was no model, a validation failed (already shown to the user) or an exception occurred
    /// (already shown in a dialog). Callers stop on null.
    /// </summary>
    private async Task<Guid?> SaveAsync(OfflineShipmentStatusCode? newStatusCode = null)
    {
        try
        {
            using IDisposable? busyStack = LayoutService.BeginBusy();

            if (offlineShipmentModel == null)
                return null;

            // The status change, line filter and date are applied to the clone returned by
            // GetClone, and that clone is what gets validated and sent.
            OfflineShipment offlineShipment = offlineShipmentModel.GetEntity().GetClone();
            if (newStatusCode.HasValue)
            {
                offlineShipment.OfflineShipmentStatusCode = newStatusCode.Value;
            }

            // Trim cero datasets
            offlineShipment.OfflineShipmentLines = offlineShipment.OfflineShipmentLines ?? [];
            // Lines with neither an ordered nor a shipped quantity are dropped before saving; extra
            // products added with no order are kept with their allocations.
            offlineShipment.OfflineShipmentLines = offlineShipment.OfflineShipmentLines.Where(o => o.OrderedQuantity > 0 || o.Quantity > 0).ToList();

            // The shipment date is overwritten with today on every save, including plain updates
            // and packing.
            offlineShipment.ShipmentDate = DateTime.Today;

            // Header errors are all shown, and then line rules are skipped; line rules stop at
            // their first failure.
            if (!ValidateHeader(offlineShipment))
                return null;

            if (!ValidateLines(offlineShipment))
                return null;

            return await OfflineShipmentService.SaveAsync(offlineShipment);
        }
        catch (Exception ex)
        {
            // The full error with stack trace goes to the browser console, and only the messages
            // reach the user.
            string errorMessage = $"[Save Error] {ex.Message}\n{ex.StackTrace}";

            await JSRuntime.InvokeVoidAsync("console.error", errorMessage);

            StringBuilder errorMessageStringBuilder = new();
            // Walks the inner exception chain, one message per line, e.g. an outer "A" wrapping an
            // inner "B" shows "A" then "B".
            while (ex != null)
            {
                errorMessageStringBuilder.AppendLine(ex.Message);
                ex = ex.InnerException!;
            }

            await DialogService.ShowMessageBoxAsync("Erro", "Erro: " + errorMessageStringBuilder, yesText: "OK");

            return null;
        }
    }

    /// <summary>
    /// Adds one allocation for a product, through the allocation detail dialog. It reuses the
    /// shipment's line for that product or builds a new one, asking first when the product is not
    /// on an order that has ordered lines. It proposes a starting quantity, and only adds the
    /// allocation (and a new line) if the dialog returns one. The resulting line becomes the
    /// selected line.
    /// </summary>
    private async Task LoadProductAsync(Guid productId, Guid? productPackagingId = null, string? lotCode = null, DateTime? bestBeforeDate = null, decimal quantity = 0, bool confirm = true)
    {
        var product = await ProductService.FindByIdAsync(productId, ProductUtil.MinimalIncludes);
        // An unknown product id ends the method silently.
        if (product == null)
            return;

        var selectedProductModel = new ProductModel(product);

        // Lines are matched by product id only, so each product has at most one line that this
        // method finds and adds to.
        OfflineShipmentLineModel? offlineShipmentLine = offlineShipmentModel!.OfflineShipmentLines.FirstOrDefault(l => l.Product != null && l.Product.Id == productId);
        bool isNewLine = false;

        if (offlineShipmentLine == null)
        {
            Console.WriteLine("documentLine is null");

            // The "extra product" question is asked only when the shipment has ordered lines and
            // confirm is true. A shipment with no orders takes any product without asking.
            bool hasOrderedLines = offlineShipmentModel.OfflineShipmentLines.Any(l => l.OrderedQuantity > 0);
            if (confirm && hasOrderedLines)
            {
                bool? addExtra = await DialogService.ShowMessageBoxAsync("Adicionar produto extra?",
                        "O produto " + selectedProductModel.Name + " não está reservado para este documento.\n Tem a certeza de que o quer adicionar??",
                        yesText: "Sim",
                        noText: "Não");

                if (addExtra == null || !addExtra.Value)
                    return;
            }

            offlineShipmentLine = new OfflineShipmentLineModel
            {
                Product = selectedProductModel
            };
            // The new line's unit option is the one whose packaging matches the scanned packaging.
            // With no packaging id, it is the option whose ProductPackagingId is null, if there is
            // one.
            offlineShipmentLine.SelectedUomOption = offlineShipmentLine.SalesUomOptions.FirstOrDefault(o => o.ProductPackagingId == productPackagingId);
            isNewLine = true;
        }

        ProductPackagingModel? productPackaging = null;
        if (productPackagingId.HasValue)
        {
            // Uses the packaging from the product's own packaging list. The id passed in is
            // expected to be in that list.
            productPackaging = (selectedProductModel.ProductPackagings ?? []).First(p => p.Id == productPackagingId);
        }

        // The incoming quantity is converted by the line's unit factor, then capped by any ordered
        // quantity, then raised to at least 1. For example, 60 with a factor of 30 gives 2; an
        // order of 1 caps it to 1; a quantity of 0 (the default) becomes 1.
        decimal normalizedQuantity = quantity / offlineShipmentLine.SelectedUomOption.ToBaseFactor;
        if (offlineShipmentLine.OrderedQuantity > 0)
        {
            normalizedQuantity = Math.Min(normalizedQuantity, offlineShipmentLine.OrderedQuantity);
            Console.WriteLine($"normalizedQuantity2: {normalizedQuantity}");
        }
        normalizedQuantity = Math.Max(normalizedQuantity, 1);

        var offlineShipmentLineAllocation = new OfflineShipmentLineAllocationModel
        {
            Product = selectedProductModel,
            LotCode = lotCode ?? string.Empty,
            BestBeforeDate = bestBeforeDate,
            HandlingUnitIdentifier = string.Empty,
            ProductPackaging = productPackaging?.GetEntity(),
            Quantity = normalizedQuantity,
            UOM = offlineShipmentLine.UOM
        };
        offlineShipmentLineAllocation.SelectedUomOption = offlineShipmentLine.SelectedUomOption;

        // The dialog edits entity copies built from the models. Nothing is added if it is
        // cancelled, so a new line is then discarded too.
        var result = await ShowOfflineShipmentLineAllocationDetailDialog(offlineShipmentLineAllocation.GetEntity(), offlineShipmentLine.GetEntity());
        if (result == null)
            return;

        offlineShipmentLine.OfflineShipmentLineAllocations.Add(new OfflineShipmentLineAllocationModel(result));
        // The line's quantity is recalculated from its allocations after each change.
        offlineShipmentLine.RecalculateQuantity();

        // A new line is added only after its first allocation succeeds, so cancelled scans never
        // leave empty lines.
        if (isNewLine)
            offlineShipmentModel.OfflineShipmentLines.Add(offlineShipmentLine);

        SelectOfflineShipmentLine(offlineShipmentLine);
    }

    private async Task<StockLevel?> ShowSelectInventoryDialog(Product product)
    {
        // Without an origin location there is nothing to search, so null is returned.
        if (offlineShipmentModel!.OriginLocation == null)
            return null;

        // options
        DialogOptions options = new() { FullScreen = true };

        var parameters = new DialogParameters<StockLevelSearchDialog>()
        {
            { x => x.InventoryFilter, new InventoryFilter()
                {
                    ProductIds = [product.Id!.Value],
                    LocationIds = [offlineShipmentModel.OriginLocation.Id!.Value],
                }
            },
        };

        var dialog = await DialogService.ShowAsync<StockLevelSearchDialog>(null, parameters, options);
        var result = await dialog.Result;

        if (result == null || result.Data == null)
            return null;

        return result.Data as StockLevel; // Cast Object
    }

    /// <summary>
    /// Opens a full-screen product search limited to packaged egg products not already on the
    /// shipment, with a stock filter for the origin location. The chosen product goes to
    /// LoadProductAsync with default values, so it starts at quantity 1.
    /// </summary>
    private async Task AddProduct()
    {
        // Products already on a line are excluded from the search; repeated allocations for them
        // go through the line's own add action instead.
        var productIds = offlineShipmentModel!.OfflineShipmentLines.Where(l => l.Product != null).Select(l => l.Product.Id!.Value).Distinct().ToList();
        var productFilter = new ProductFilter()
        {
            ExcludedIds = productIds,
            ProductTypeIds = [ProductType.PackagedEggId],
        };

        // options
        DialogOptions options = new() { FullScreen = true };

        var @params = new DialogParameters<ProductSearchDialog>
        {
            { x => x.ProductFilter, productFilter },
            { x => x.ShowHasStockFilter, true },
            { x => x.StockLocation, offlineShipmentModel.OriginLocation }
        };

        var dialog = await DialogService.ShowAsync<ProductSearchDialog>(null, @params, options);
        var result = await dialog.Result;

        if (result == null || result.Data == null)
            return;

        // Only a ProductModel result is used; anything else is ignored.
        if (result.Data is not ProductModel product)
            return;

        await LoadProductAsync(product.Id!.Value);
    }

    /// <summary>
    /// Adds another allocation to an existing line's product. Lines without a product are ignored.
    /// </summary>
    private async Task HandleAddOfflineShipmentLineAllocationClick(OfflineShipmentLineModel offlineShipmentLineModel)
    {
        if (offlineShipmentLineModel.Product == null)
            return;

        await LoadProductAsync(offlineShipmentLineModel.Product.Id!.Value);
    }

    /// <summary>
    /// Edits one allocation through the detail dialog and swaps the returned allocation into the
    /// same position in the line's list.
    /// </summary>
    private async Task HandleEditOfflineShipmentLineAllocationClick((OfflineShipmentLineModel, OfflineShipmentLineAllocationModel) data)
    {
        var (offlineShipmentLine, offlineShipmentLineAllocation) = data;

        var result = await ShowOfflineShipmentLineAllocationDetailDialog(offlineShipmentLineAllocation.GetEntity(), offlineShipmentLine.GetEntity());
        if (result == null)
            return;

        int index = offlineShipmentLine.OfflineShipmentLineAllocations.IndexOf(offlineShipmentLineAllocation);
        // If the allocation is no longer in the line's list when the dialog closes, the edited
        // result is dropped.
        if (index == -1)
            return;

        offlineShipmentLine.OfflineShipmentLineAllocations[index] = new OfflineShipmentLineAllocationModel(result);
        offlineShipmentLine.RecalculateQuantity();

        StateHasChanged();
    }

    private void SelectOfflineShipmentLine(OfflineShipmentLineModel offlineShipmentLine)
    {
        selectedLine = offlineShipmentLine;
        StateHasChanged();
    }

    /// <summary>
    /// Packs allocations into pallets, then saves, reloads and prints one label per new pallet
    /// code. For example, allocations typed as "1", "1" and "2" form two groups and get two new
    /// SSCC codes.
    /// </summary>
    private async Task PackLines()
    {
        using IDisposable? busyStack = LayoutService.BeginBusy();

        // Only allocations that already have a handling unit identifier (the pallet number the
        // user types) are packed. They are grouped by that identifier, and each group gets a fresh
        // SSCC code that replaces it.
        List<OfflineShipmentLineAllocationModel> packedLines = offlineShipmentModel!.OfflineShipmentLines.SelectMany(l => l.OfflineShipmentLineAllocations)
                .Where(d => !string.IsNullOrWhiteSpace(d.HandlingUnitIdentifier))
                .ToList();

        // Nothing is packed or saved when no allocation has an identifier.
        if (packedLines.Count == 0)
        {
            Snackbar.Add("Não existem produtos para acondicionar", Severity.Warning, options => { options.VisibleStateDuration = 3000; });
            return;
        }

        var groups = packedLines.GroupBy(d => d.HandlingUnitIdentifier).Select(x => x.ToList());

        List<string> palletIdentifiers = [];

        foreach (List<OfflineShipmentLineAllocationModel> group in groups)
        {
            // If a code cannot be created, its error is shown and the method returns before saving
            // or printing.
            string? ssccCode = await TryCreateSsccCodeAsync();

            if (ssccCode == null)
                return;

            palletIdentifiers.Add(ssccCode);

            foreach (var packedLine in group)
            {
                packedLine.HandlingUnitIdentifier = ssccCode;
            }
        }

        // The new codes are only stored by this save. If it fails, nothing is printed.
        Guid? savedId = await SaveAsync();
        if (savedId == null)
            return;

        await LoadOfflineShipmentAsync(savedId.Value, false);

        // try print Automaticly
        foreach (var palletIdentifier in palletIdentifiers)
        {
            // Labels are printed one code at a time, in the order the groups were built.
            await TryPrintSsccCode(palletIdentifier);
        }
    }

    /// <summary>
    /// Entry point for text typed or scanned into the layout. It is ignored in view mode, goes to
    /// the dialog text handler when one is set, and otherwise is parsed as a barcode, re-rendering
    /// only on success.
    /// </summary>
    private async void HandleTextInputAction(string text)
    {
        if (isViewMode)
            return;

        // actions
        if (_dialogTextInputHandler != null)
        {
            await _dialogTextInputHandler(text);
        }
        else
        {
            if (await TryProcessBarcodeAsync(text))
            {
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Lets only one barcode be processed at a time. Exchange sets the flag to 1 and returns the
    /// old value, so an old value of 1 means a scan is in progress and this one returns false
    /// unprocessed.
    /// </summary>
    private async Task<bool> TryProcessBarcodeAsync(string barcode)
    {
        if (Interlocked.Exchange(ref _isProcessingBarcode, 1) == 1)
            return false;

        try
        {
            return await ProcessBarcodeAsync(barcode);
        }
        finally
        {
            // The flag is cleared in finally, so an exception or early return cannot leave
            // scanning blocked.
            Volatile.Write(ref _isProcessingBarcode, 0);
        }
    }

    /// <summary>
    /// Turns scanned text into a change to the shipment and returns true when something was
    /// applied. An SSCC loads the one stock entry of that pallet at the origin location. A code
    /// without a product id sets the lot and quantity of the selected line's last allocation. A
    /// product code opens a new allocation with quantity 1. Any exception is shown as an error and
    /// returns false.
    /// </summary>
    private async Task<bool> ProcessBarcodeAsync(string barcodeText)
    {
        try
        {
            // Read before parsing. It is the allocation that a lot-only scan will overwrite.
            OfflineShipmentLineAllocationModel? lastAllocation = selectedLine?.OfflineShipmentLineAllocations?.LastOrDefault();

            // An origin location is required for every scan, since SSCC lookups are limited to it.
            if (offlineShipmentModel!.OriginLocation == null)
                return false;

            BarcodeParseResult parseResult = await BarcodeProcessor.ProcessOutgoing(barcodeText);

            if (parseResult.BarcodeType == BarcodeType.Gs1 && parseResult.Gs1Data == null)
            {
                await ShowCodeNotFound();
                return false;
            }

            Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");

            if (parseResult.BarcodeType == BarcodeType.Sscc)
            {
                var stockLevels = await InventoryService.GetStockLevelsAsync(new InventoryFilter
                {
                    HandlingUnitId = parseResult.HandlingUnitId!.Value,
                    LocationIds = [offlineShipmentModel.OriginLocation.Id!.Value]
                }, true, true);

                // The pallet must match exactly one stock level at the origin; zero or several
                // give false with no message.
                if (stockLevels.Count != 1)
                    return false;

                var stockLevel = stockLevels.First();
                // The stock's own quantity is passed, so LoadProductAsync converts and caps it
                // before the dialog opens.
                await LoadProductAsync(stockLevel.Product.Id!.Value, stockLevel.ProductPackaging?.Id, stockLevel.Lot?.Code, stockLevel.Lot?.BestBeforeDate, stockLevel.Quantity);
                StateHasChanged();
                return true;
            }

            if (!parseResult.ProductId.HasValue)
            {
                // A lot code needs a selected line with at least one allocation to write to.
                if (lastAllocation == null)
                {
                    await ShowCodeNotFound();
                    return false;
                }

                // Only products whose stock tracking type code is "lot" accept a lot scan.
                if (lastAllocation.Product.StockTrackingType.Code != "lot")
                {
                    await ShowCodeNotFound();
                    return false;
                }

                Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");

                if (parseResult.BarcodeType == BarcodeType.Gs1)
                {
                    Console.WriteLine("Processing GS1 for Lot. BatchOrLot: " + parseResult.Gs1Data?.BatchOrLot);

                    if (string.IsNullOrWhiteSpace(parseResult.Gs1Data?.BatchOrLot))
                    {
                        await ShowCodeNotFound();
                        return false;
                    }

                    // Gs1Data is non-null here, because GS1 without data already returned above. A
                    // variable count of 0 or none asks for a quantity, and a dismissed dialog
                    // counts as 1.
                    decimal quantity = parseResult.Gs1Data!.VariableCount.GetValueOrDefault();
                    if (quantity == 0)
                        quantity = (await ShowQuantityDialog(1)) ?? 1;

                    lastAllocation.LotCode = parseResult.Gs1Data.BatchOrLot;
                    lastAllocation.Quantity = quantity;
                    selectedLine!.RecalculateQuantity();
                    StateHasChanged();
                    return true;
                }

                // Any other code is taken as the lot text itself, and the quantity is always asked
                // for, with 1 when dismissed.
                decimal enteredQuantity = (await ShowQuantityDialog(1)) ?? 1;
                lastAllocation.LotCode = barcodeText;
                lastAllocation.Quantity = enteredQuantity;
                selectedLine!.RecalculateQuantity();
                StateHasChanged();
                return true;
            }

            if (parseResult.BarcodeType == BarcodeType.Gs1)
            {
                if (parseResult.Gs1Data == null)
                    return false;

                // The lot and best-before date come from the GS1 data, and the starting quantity
                // is 1.
                await LoadProductAsync(parseResult.ProductId.Value, parseResult.ProductPackagingId, parseResult.Gs1Data.BatchOrLot, parseResult.Gs1Data.BestBeforeDate, 1);
                StateHasChanged();
                return true;
            }

            if (parseResult.BarcodeType == BarcodeType.DraralixBoxQr)
            {
                if (parseResult.DraralixBoxQrData == null)
                    return false;

                // The DraralixBoxQr data supplies the lot and best-before date in the same way as
                // GS1.
                await LoadProductAsync(parseResult.ProductId.Value, parseResult.ProductPackagingId, parseResult.DraralixBoxQrData.LotCode, parseResult.DraralixBoxQrData.BestBeforeDate, 1);
                StateHasChanged();
                return true;
            }

            // Any other type with a product id opens an allocation without a lot or date.
            await LoadProductAsync(parseResult.ProductId.Value, parseResult.ProductPackagingId, null, null, 1);
            StateHasChanged();
            return true;
        }
        catch (Exception ex)
        {
            Snackbar.Add("Erro interno ao ler codigo barras: " + ex.Message, Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
            return false;
        }
    }

    /// <summary>
    /// Prints the shipment document on the terminal's document printer for document type EXId.
    /// Invalid print options skip printing without a message. A false result or an exception shows
    /// an error, and the exception is also logged to the console.
    /// </summary>
    private async Task TryPrintDocument(Guid documentId)
    {
        using IDisposable? busyStack = LayoutService.BeginBusy();

        var printOptions = CurrentTerminal.GetDocumentPrintOptions(DocumentType.EXId);
        if (!printOptions.IsValid())
            return;

        try
        {
            bool isOk = await ApiPrintServerService.PrintOfflineShipmentAsync(
                printOptions.PrinterTerminalId!.Value,
                documentId,
                printOptions.Printer!,
                printOptions.ReportFileId,
                printOptions.NumCopies);

            if (!isOk)
            {
                Snackbar.Add("Ocorreu um erro ao imprimir o documento", Severity.Error, options =>
                {
                    options.VisibleStateDuration = 10000;
                    options.ShowCloseIcon = true;
                    options.RequireInteraction = true;
                });
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });

            await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
        }
    }

    /// <summary>
    /// Reprints the label of one pallet: the greatest distinct handling unit identifier in string
    /// order. For example, of "...0009" and "...0012" of equal length it picks "...0012".
    /// </summary>
    private async Task PrintLastPalletLabel()
    {
        using IDisposable? busyStack = LayoutService.BeginBusy();

        List<string> ssccCodes = offlineShipmentModel!.OfflineShipmentLines.SelectMany(l => l.OfflineShipmentLineAllocations)
                .Select(a => a.HandlingUnitIdentifier)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Distinct()
                .ToList();

        if (ssccCodes.Count == 0)
        {
            Snackbar.Add("Nenhum volume paletizado para imprimir", Severity.Warning, options => { options.VisibleStateDuration = 3000; });
            return;
        }

        string lastSsccCode = ssccCodes.OrderByDescending(s => s).First();

        Snackbar.Add("A imprimir " + lastSsccCode, Severity.Warning, options => { options.VisibleStateDuration = 3000; });

        await TryPrintSsccCode(lastSsccCode);
    }

    /// <summary>
    /// Prints one copy of the label for one SSCC code. It silently does nothing unless the terminal
    /// has a pallet label printer terminal, printer name and report set. Failures are reported like
    /// document printing.
    /// </summary>
    private async Task TryPrintSsccCode(string ssccCode)
    {
        using IDisposable? busyStack = LayoutService.BeginBusy();

        if (CurrentTerminal.ExpPalletLabelPrinterTerminalId == null || string.IsNullOrWhiteSpace(CurrentTerminal.ExpPalletLabelPrinter) || string.IsNullOrWhiteSpace(CurrentTerminal.ExpPalletLabelReport))
        {
            return;
        }

        try
        {
            var isOk = await ApiPrintServerService.PrintOfflinePalletLabelsAsync(
                CurrentTerminal.ExpPalletLabelPrinterTerminalId.Value,
                offlineShipmentModel!.Id!.Value,
                CurrentTerminal.ExpPalletLabelPrinter!,
                CurrentTerminal.ExpPalletLabelReport!,
                numCopies: 1,
                ssccCodes: ssccCode != null ? [ssccCode] : null);

            if (!isOk)
            {
                Snackbar.Add("Ocorreu um erro ao imprimir as etiquetas", Severity.Error, options =>
                {
                    options.VisibleStateDuration = 10000;
                    options.ShowCloseIcon = true;
                    options.RequireInteraction = true;
                });
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });

            await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {ex.Message}\n{ex.StackTrace}");
        }
    }

    /// <summary>
    /// Builds the next SSCC code from the company loaded at page start and the sequence counter
    /// service. On failure it shows the first error and returns null, which stops PackLines.
    /// </summary>
    private async Task<string?> TryCreateSsccCodeAsync()
    {
        var resultSsccCode = await OfflineShipmentUtil.TryCreateSsccCodeAsync(_company!, SequenceCounterService);
        if (!resultSsccCode.Ok)
        {
            Snackbar.Add(resultSsccCode.FirstErrorMessage(), Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
            return null;
        }

        return resultSsccCode.Value;
    }

    /// <summary>
    /// Shows every rule the header breaks; the shipment is saved only when there are none.
    /// </summary>
    private bool ValidateHeader(OfflineShipment offlineShipment)
    {
        var result = _offlineShipmentValidator.Validate(offlineShipment);
        foreach (var error in result.Errors)
        {
            Snackbar.Add(error.ErrorMessage, Severity.Error, options =>
            {
                options.VisibleStateDuration = 10000;
                options.ShowCloseIcon = true;
                options.RequireInteraction = true;
            });
        }

        return result.IsValid;
    }

    /// <summary>
    /// Every allocation must pass the allocation rules; the first one that fails is reported with
    /// its product and stops the save.
    /// </summary>
    private bool ValidateLines(OfflineShipment offlineShipment)
    {
        // Runs on the lines that remain after SaveAsync has dropped empty ones.
        OfflineShipmentLineAllocationValidator allocationValidator = new();
        foreach (var offlineShipmentLine in offlineShipment.OfflineShipmentLines)
        {
            foreach (var offlineShipmentLineAllocation in offlineShipmentLine.OfflineShipmentLineAllocations)
            {
                var result = allocationValidator.Validate(offlineShipmentLineAllocation);
                if (result.IsValid)
                    continue;

                // The product name identifies the failing line, with the line's description used
                // when there is no product.
                Snackbar.Add($"{offlineShipmentLine.Product?.Name ?? offlineShipmentLine.Description}: {result.Errors.First().ErrorMessage}", Severity.Error, options =>
                {
                    options.VisibleStateDuration = 10000;
                    options.ShowCloseIcon = true;
                    options.RequireInteraction = true;
                });
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Opens the full-screen allocation editor with the whole shipment, the line and the allocation
    /// as entities. It returns the edited allocation, or null when the dialog is cancelled or
    /// returns anything else.
    /// </summary>
    private async Task<OfflineShipmentLineAllocation?> ShowOfflineShipmentLineAllocationDetailDialog(OfflineShipmentLineAllocation offlineShipmentLineAllocation, OfflineShipmentLine offlineShipmentLine)
    {
        // options
        DialogOptions options = new() { FullScreen = true };

        var parameters = new DialogParameters<OfflineShipmentLineAllocationDetailDialog>()
        {
            { x => x.OfflineShipment, offlineShipmentModel!.GetEntity()},
            { x => x.OfflineShipmentLine, offlineShipmentLine},
            { x => x.OfflineShipmentLineAllocation, offlineShipmentLineAllocation },
        };

        var dialog = await DialogService.ShowAsync<OfflineShipmentLineAllocationDetailDialog>(null, parameters, options);
        var result = await dialog.Result;

        // Cleared after every close, so text input returns to barcode processing.
        _dialogTextInputHandler = null;

        if (result == null || result.Data == null)
            return null;

        if (result.Data is not OfflineShipmentLineAllocation data)
            return null;

        return data;
    }

    /// <summary>
    /// Asks for a quantity, starting at the given value. It returns null when the dialog is closed
    /// without a decimal, and callers then use 1.
    /// </summary>
    private async Task<decimal?> ShowQuantityDialog(decimal quantity)
    {
        // options
        DialogOptions options = new() { Position = DialogPosition.TopCenter };

        var parameters = new DialogParameters<QuantityDialog>()
        {
            { x => x.Quantity, quantity },
        };

        var dialog = await DialogService.ShowAsync<QuantityDialog>(null, parameters, options);
        var result = await dialog.Result;

        if (result == null || result.Data == null || result.Data is not decimal retVal)
            return null;

        return retVal;
    }

    /// <summary>
    /// Every error exit and every finished close or cancel returns to the offline shipment list.
    /// </summary>
    private void GoBack()
    {
        NavigationManager.NavigateTo("/scan-terminal/offline-shipments");
    }

    private async Task ShowCodeNotFound()
    {
        await ShowErrorWithSound("Codigo não encontrado");
    }

    /// <summary>
    /// Shows a persistent error and plays a sound through the page's JavaScript function playAudio.
    /// </summary>
    private async Task ShowErrorWithSound(string message)
    {
        Snackbar.Add(message, Severity.Error, options =>
        {
            options.VisibleStateDuration = 10000;
            options.ShowCloseIcon = true;
            options.RequireInteraction = true;
        });
        await JSRuntime.InvokeVoidAsync("playAudio", "audio/training-program-incorrect2-88735.mp3");
    }

    /// <summary>
    /// Removes both subscriptions made in OnParametersSetAsync, so the layout and the event store
    /// stop calling into this page once it is gone.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        LayoutService.OnTextInputAction -= HandleTextInputAction;
        EntityEventStore.UnregisterHandler(_offlineShipmentUpdatedHandler!);
    }
}
