/*
 * Shows one production run on a scanning terminal, lists the replenishments calculated for it, and
 * turns each barcode scan into either a return or a new replenishment. OnInitializedAsync checks
 * the cascaded terminal, subscribes to LayoutService text input and loads the run;
 * LoadProductionRunAsync then rebuilds productionRunModel and replenishments, which
 * BuildRenderTree and ProcessBarcode both read. Scans arrive through HandleTextInputAction or
 * through the settings panel's Enter key, and both paths reach ProcessBarcode. A barcode matching
 * a listed handling unit goes to ReturnReplenishment; any other barcode goes to
 * TryLoadLocalProduct. After each successful movement the whole run is reloaded, and Dispose
 * removes the subscriptions made during initialization.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Components;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Services;
using Shared.Util;
using Shared.Common.ValueObjects;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using System.Text;


namespace Server.Client.Pages;

[Route("/ProductionRuns/{Id:guid}")]
public partial class ProductionRunPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Run identifier taken from the route; the route constraint only accepts a GUID, so a
    /// malformed URL never reaches this page.
    /// </summary>
    [Parameter] public Guid Id { get; set; }
    /// <summary>
    /// Invoked with true before the initial load and with false after it, without a null check, so
    /// the layout must cascade it whenever the terminal checks pass.
    /// </summary>
    [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; }
    [CascadingParameter(Name = "OnTerminalSettingsClick")] public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }
    [CascadingParameter(Name = "CurrentTerminal")] public required TerminalModel CurrentTerminal { get; set; }

    /// <summary>
    /// When true, BuildRenderTree places SettingsComponent at the top of the main area;
    /// CloseSettings clears it.
    /// </summary>
    private bool isSettingsOpen = false;
    /// <summary>
    /// True only while OnInitializedAsync is loading; during that time BuildRenderTree emits just
    /// the style block and page title.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// Filled by the reference capture while SettingsComponent is rendered; HandleBarcodeKeyDown
    /// uses it to clear the typed barcode after a successful scan.
    /// </summary>
    private SettingsComponent settingsComponent;
    /// <summary>
    /// Null until the first successful load; LoadProductionRunAsync replaces it with a new model
    /// each time, so nothing should keep a reference to an older instance.
    /// </summary>
    private ProductionRunModel productionRunModel;
    /// <summary>
    /// Calculated from productionRunModel by ProductionReplenishmentService. It stays null until
    /// the first load, and ProcessBarcode uses that null as its "not ready" guard.
    /// </summary>
    private List<ProductionReplenishmentModel> replenishments;

    [Inject] private ProductionReplenishmentService ProductionReplenishmentService { get; set; }
    [Inject] private LayoutService LayoutService { get; set; }
    [Inject] private ITerminalService TerminalService { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private ISeriesService SeriesService { get; set; }
    [Inject] private IProductService ProductService { get; set; }
    [Inject] private IPackSpecProductService PackSpecProductService { get; set; }
    [Inject] private IInventoryService InventoryService { get; set; }
    [Inject] private IHandlingUnitService HandlingUnitService { get; set; }
    [Inject] private IEntityEventStore EntityEventStore { get; set; }
    [Inject] private IProductionRunService ProductionRunService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Header label for the run, in the form "#&lt;Number&gt; [&lt;product name&gt;]", for example
    /// "#42 [Ovos M]"; before a run is loaded (or when none is found) it reads "# []".
    /// </summary>
    private string OperationDescription => $"#{productionRunModel?.Number} [{productionRunModel?.PackagingProduct.Product.Name}]";

    /// <summary>
    /// Sequence numbers 3, 18 and 40 fill the gaps that BuildRenderTree leaves for these fragments,
    /// so every frame position keeps one fixed, unique number.
    /// </summary>
    private readonly RenderFragment PageTitleContent = builder => builder.AddContent(3, "Produção");

    private readonly RenderFragment BackButtonContent = builder => builder.AddMarkupContent(18, "<i class=\"fa-sharp fa-light fa-arrow-left h-6 w-6\"></i> ");

    private readonly RenderFragment SettingsButtonContent = builder => builder.AddMarkupContent(40, "<i class=\"fa-sharp fa-light fa-bars h-6 w-6\"></i> ");

    /// <summary>
    /// The render tree is built by hand. Blazor diffs frames by their literal sequence numbers, so
    /// each number must stay constant for its position. The replenishment loop reusing 63 to 65 on
    /// every iteration is the expected pattern.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style>\r\n    .main {\r\n        position: relative;\r\n        display: flex;\r\n        flex-direction: column;\r\n        flex-grow: 1;\r\n        background-color: #1F2937;\r\n        overflow: hidden;\r\n    }\r\n</style>\r\n\r\n");
        builder.OpenComponent<PageTitle>(1);
        builder.AddAttribute(2, "ChildContent", PageTitleContent);
        builder.CloseComponent();

        // Returning after the title leaves the page body empty until loading completes, which
        // avoids rendering a header for a run that is not known yet.
        if (isLoading)
        {
            return;
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "height: 100%; background:black; font-size: 12px");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex flex-column");
        builder.AddAttribute(8, "style", "height: 100%; width: 100%; max-width: 600px; margin: 0 auto; background:white");

        // header bar
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex");
        builder.AddAttribute(11, "Style", "color: white; background:black");

        builder.OpenElement(12, "div");
        builder.OpenComponent<MudButton>(13);
        builder.AddComponentParameter(14, "Class", "rounded-0");
        // The back button always returns to the production run list, the same place GoBack sends
        // failed loads.
        builder.AddComponentParameter(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
        builder.AddComponentParameter(16, "Style", "width: 48px; height: 48px; min-width:0");
        builder.AddAttribute(17, "ChildContent", BackButtonContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n\r\n                ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "d-flex flex-grow-1 px-1 flex-column");
        builder.AddAttribute(22, "style", "font-size: 11px; overflow: hidden;");
        builder.AddMarkupContent(23, "<div><div style=\"text-align: center; color: white; font-weight: bold; font-style: italic;\">\r\n                            Produção\r\n                        </div></div>\r\n                    ");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "style", "overflow: hidden; text-overflow: ellipsis; color: #E5E7EB;");
        builder.OpenElement(26, "div");
        builder.AddMarkupContent(27, "<i class=\"fa-sharp fa-light fa-warehouse mr-1\"></i> ");
        // Null-conditional access renders empty text when the grader or its location was not
        // included in the loaded run.
        builder.AddContent(28, productionRunModel?.EggGrader?.PackingCenterLocation?.Name);
        builder.CloseElement();
        builder.AddMarkupContent(29, "\r\n                        ");
        builder.OpenElement(30, "div");
        builder.AddMarkupContent(31, "<i class=\"fa-sharp fa-light fa-conveyor-belt-arm mr-1\"></i> ");
        builder.AddContent(32, productionRunModel?.EggGrader?.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(33, "\r\n\r\n                ");

        builder.OpenElement(34, "div");
        builder.OpenComponent<MudButton>(35);
        builder.AddComponentParameter(36, "Class", "rounded-0");
        builder.AddComponentParameter(37, "Style", "width: 48px; height: 48px; min-width:0");
        // The settings button only forwards the click to the cascaded callback; this page does not
        // open its own settings from here.
        builder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTerminalSettingsClick));
        builder.AddAttribute(39, "ChildContent", SettingsButtonContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\r\n\r\n            ");

        // main area
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "main");

        if (isSettingsOpen)
        {
            builder.OpenComponent<SettingsComponent>(44);
            // Enter in the panel's barcode field goes through HandleBarcodeKeyDown, the same scan
            // path as layout text input.
            builder.AddComponentParameter(45, "OnBarcodeKeyDown", EventCallback.Factory.Create<(KeyboardEventArgs, string)>(this, HandleBarcodeKeyDown));
            builder.AddComponentParameter(46, "OnTerminalSettingsClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTerminalSettingsClick));
            builder.AddComponentReferenceCapture(47, component => settingsComponent = (SettingsComponent)component);
            builder.CloseComponent();
        }

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "relative d-flex flex-column");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "w-100 p-2 d-flex align-center justify-center");
        builder.AddAttribute(52, "Style", $"color: {Colors.BlueGray.Lighten4}; background:{Colors.BlueGray.Darken4}; font-size: 12px");
        builder.OpenElement(53, "span");
        builder.AddMarkupContent(54, "<i class=\"fa-sharp fa-light fa-tag mr-1\"></i> ");
        builder.OpenElement(55, "span");
        builder.AddContent(56, OperationDescription);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(57, "\r\n\r\n                ");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "relative d-flex flex-column flex-grow-1");
        builder.AddAttribute(60, "style", " overflow: auto");
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "p-2 d-flex flex-column flex-grow-1");

        // replenishments is assigned right after productionRunModel in LoadProductionRunAsync, so
        // checking the model here guards the loop against a null list.
        if (productionRunModel != null)
        {
            foreach (var replenishment in replenishments)
            {
                builder.OpenComponent<ProductionReplenishmentComponent>(63);
                builder.AddComponentParameter(64, "ProductionReplenishmentModel", replenishment);
                builder.AddComponentParameter(65, "class", "mb-2");
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Order matters. The terminal and series checks run first, the loader is shown, text input is
    /// subscribed, the run is loaded, and only then are document handlers registered and the loader
    /// hidden.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Without a terminal the page navigates back before setting isLoading or subscribing to
        // anything, so nothing is left to undo.
        if (CurrentTerminal == null)
        {
            Snackbar.Add("Erro interno: Terminal não definido", Severity.Error, opt =>
            {
                opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
            });
            GoBack();
            return;
        }

        if (CurrentTerminal.Series == null)
        {
            Snackbar.Add("Erro interno: Serie não definida", Severity.Error, opt =>
            {
                opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
            });
            GoBack();
            return;
        }

        isLoading = true;
        ChangeLoaderVisibility.Invoke(true);
        // A scan that arrives before the load finishes reaches ProcessBarcode while replenishments
        // is still null, and is ignored.
        LayoutService.OnTextInputAction += HandleTextInputAction;
        // If the run is not found, this call shows an error and navigates away, but initialization
        // still goes on to register the handlers below.
        await LoadProductionRunAsync(Id);

        EntityEventStore.RegisterHandler<EntityCreatedEvent<Document, Guid>>(HandleDocumentCreated);
        EntityEventStore.RegisterHandler<EntityUpdatedEvent<Document, Guid>>(HandleDocumentUpdated);
        isLoading = false;
        ChangeLoaderVisibility.Invoke(false);
    }

    /// <summary>
    /// Declared async void so it can serve as a void event handler. The bool from ProcessBarcode is
    /// discarded, and an exception here is not passed back to the event's raiser.
    /// </summary>
    private async void HandleTextInputAction(string text)
    {
        await ProcessBarcode(text);
    }

    private async Task HandleBarcodeKeyDown((KeyboardEventArgs Parameters, string InputText) parameters)
    {
        // Both fields are tested because Code names the physical key and Key the logical one. For
        // example, keypad Enter reports Code "NumpadEnter" but Key "Enter".
        if ((parameters.Parameters.Code == "Enter" || parameters.Parameters.Key == "Enter"))
        {
            var text = parameters.InputText;
            CloseSettings();
            if (await ProcessBarcode(text))
            {
                // The field is cleared only when the scan succeeds, so a rejected barcode stays
                // visible and can be corrected.
                settingsComponent.BarcodeText = string.Empty;
            }
        }
    }

    /// <summary>
    /// Fetches the run with the includes from ProductionRunUtil, wraps it in a new model and
    /// recalculates replenishments. When nothing is found, the previous model and list are left
    /// unchanged and the page navigates back.
    /// </summary>
    private async Task LoadProductionRunAsync(Guid id)
    {
        var productionRun = await ProductionRunService.FindByIdAsync(id, ProductionRunUtil.Includes);
        if (productionRun == null)
        {
            Snackbar.Add("Erro interno: Produção não encontrada", Severity.Error, opt =>
            {
                opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
            });
            GoBack();
            return;
        }

        productionRunModel = new ProductionRunModel(productionRun);
        await RefreshReplenishments();

        StateHasChanged();
    }

    private async Task RefreshReplenishments()
    {
        // Replenishments are always derived from the current model, so callers must reload the run
        // rather than patch the list after a movement.
        replenishments = await ProductionReplenishmentService.CalculateReplenishmentsAsync(productionRunModel);
        StateHasChanged();
    }

    /// <summary>
    /// Returns true only when a movement was recorded. A barcode equal to a line's handling unit
    /// identifier means that unit is already in the run and is returned; any other barcode is
    /// treated as a new handling unit label to add.
    /// </summary>
    private async Task<bool> ProcessBarcode(string barcodeText)
    {
        // A scan before the run and its replenishments have loaded, or after no run was found,
        // has nothing to act on.
        if (replenishments == null)
        {
            return false;
        }

        foreach (var replenishment in replenishments)
        {
            foreach (var item in replenishment.Lines)
            {
                Console.WriteLine($"Checking line: {item.StockLevel?.HandlingUnit?.HandlingUnitIdentifier} against barcode: {barcodeText}");
            }
        };

        //handle return movements
        var returnLine = replenishments.SelectMany(x => x.Lines).Where(line => line.StockLevel?.HandlingUnit?.HandlingUnitIdentifier == barcodeText).FirstOrDefault();
        if (returnLine != null)
        {
            return await ReturnReplenishment(returnLine);
        }
        return await TryLoadLocalProduct(barcodeText);
    }

    private async Task<bool> ReturnReplenishment(ProductionReplenishmentLineModel productionReplenishmentLine)
    {
        if (productionReplenishmentLine.StockLevel == null)
        {
            Snackbar.Add("Erro interno - stock level não encontrado", Severity.Error, opt =>
            {
                opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
            });
            return false;
        }

        var stockLevel = productionReplenishmentLine.StockLevel;

        var replenishmentRootModel = productionReplenishmentLine.Parent;

        // The lock checks and the quantity dialog apply only when this line is first in its
        // replenishment's queue (reference equality). A later line skips both and is returned in
        // full. The return is refused while any linked supply is "active" or any linked product is
        // "inProgress".
        if (productionReplenishmentLine == replenishmentRootModel.FirstLineInQueue)
        {
            foreach (var productionRunSupplyId in replenishmentRootModel.ProductionRunSupplyIds)
            {
                var productionRunSupply = productionRunModel.ProductionRunSupplies.FirstOrDefault(x => x.Id == productionRunSupplyId);
                if (productionRunSupply != null && productionRunSupply.ProductionRunSupplyStatus?.Code == "active")
                {
                    Snackbar.Add($"Não é possível devolver este abastecimento: O fornecimento {productionRunSupply.EggOrigin?.SupplierName} está produção", Severity.Error, opt =>
                    {
                        opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                    });
                    return false;
                }
            }

            foreach (var productionRunProductId in replenishmentRootModel.ProductionRunProductIds)
            {
                var productionRunProduct = productionRunModel.ProductionRunProducts.FirstOrDefault(x => x.Id == productionRunProductId);
                if (productionRunProduct != null && productionRunProduct.ProductionState?.Code == "inProgress")
                {
                    Snackbar.Add($"Não é possível devolver este abastecimento: O produto {productionRunProduct.Product?.Name} está produção", Severity.Error, opt =>
                    {
                        opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                    });
                    return false;
                }
            }
        }

        StockMovement? originMovement = null;
        using (LayoutService.BeginBusy())
        {
            // History is narrowed to this product, lot and handling unit so that every movement
            // belongs to the stock being returned.
            var stockMovements = await InventoryService.GetStockHistoryAsync(new InventoryFilter()
            {
                ProductIds = [stockLevel.Product.Id!.Value],
                LotId = stockLevel.Lot?.Id,
                HandlingUnitId = stockLevel.HandlingUnit.Id
            });

            // With only one movement there is no earlier location to return to; for example, a
            // unit whose only record is its arrival at the grader.
            if (stockMovements.Count <= 1)
            {
                Snackbar.Add($"Erro interno - não é possível determinar o local de origem", Severity.Error, opt =>
                {
                    opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                });
                return false;
            }

            // The code treats the last movement as the newest, so it must be at the stock's
            // current location; otherwise the history and the stock level disagree.
            if (stockMovements.Last().LocationId != stockLevel.Location.Id)
            {
                Snackbar.Add("Erro interno - descrepancia de local de stock", Severity.Error, opt =>
                {
                    opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                });
                return false;
            }

            //find where this stock came from, by getting the last movement with a location different from the current stock location
            originMovement = stockMovements.LastOrDefault(x => x.LocationId != stockLevel.Location.Id);
            if (originMovement == null)
            {
                Snackbar.Add("Erro interno - não é possível determinar o local de origem", Severity.Error, opt =>
                {
                    opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                });
                return false;
            }
        }

        Location returnLocation = originMovement.Location;

        //determine quantity
        var returnQuantity = stockLevel.Quantity;

        if (productionReplenishmentLine == replenishmentRootModel.FirstLineInQueue)
        {
            var result = await DialogService.ShowAsync<ProductionMovementDialog>(
                title: null,
                options: new DialogOptions()
                {
                    Position = DialogPosition.TopCenter,
                    FullWidth = true
                },
                parameters: new DialogParameters<ProductionMovementDialog>()
                {
                    { x => x.Product, stockLevel.Product },
                    { x => x.OriginLocation, stockLevel.Location },
                    { x => x.DestinationLocation, returnLocation },
                    { x => x.Quantity, stockLevel.Available },
                    { x => x.Cancelable, true }
            });

            var dialogResult = await result.Result;

            // A cancelled dialog or a result that is not a decimal leaves stock untouched and
            // reports failure.
            if (dialogResult is null || dialogResult.Data is not decimal storedQuantity)
            {
                return false;
            }

            returnQuantity = storedQuantity;
        }

        using (LayoutService.BeginBusy())
        {
            // After the server records the return, the whole run is reloaded so the replenishments
            // are recalculated from fresh data rather than edited locally.
            await ProductionRunService.ReturnReplenishmentAsync(productionRunModel.Id!.Value, StockLevelReference.FromStockLevel(stockLevel), returnQuantity, returnLocation.Id!.Value);
            await LoadProductionRunAsync(productionRunModel.Id!.Value);
            Snackbar.Add($"Movimento de saida realizado com sucesso.", Severity.Info, opt =>
            {
                opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
            });

            return true;
        }
    }

    private async Task<Document?> Save()
    {
        try
        {
            if (productionRunModel == null) return null;
        }
        catch (Exception e)
        {
            Exception? copy = e;
            await JSRuntime.InvokeVoidAsync("console.error", $"[Save Error] {copy.Message}\n{copy.StackTrace}");
            StringBuilder sb = new StringBuilder();

            while (copy != null)
            {
                sb.AppendLine(copy.Message);
                copy = copy.InnerException;
            }

            await DialogService.ShowMessageBoxAsync("Erro", $"Erro: {sb}", "OK");
        }

        return null;
    }

    private async Task Update()
    {
        var result = await Save();
        if (result != null)
        {
            await DialogService.ShowMessageBoxAsync("Successo", $"Documento Atualizado!", "OK");
        }
    }

    private void CloseSettings()
    {
        isSettingsOpen = false;
        // Hides the layout's settings button along with the panel, then re-renders so the panel
        // disappears immediately.
        LayoutService.SetPageLayout(p =>
        {
            p.ShowSettingsButton = false;
        });
        StateHasChanged();
    }

    private void GoBack()
    {
        NavigationManager.NavigateTo("/scan-terminal/ProductionRuns");
    }

    /// <summary>
    /// Shows a "not found" error and plays a sound through a JavaScript function named playAudio,
    /// which the host page must define.
    /// </summary>
    private async Task ShowBeepFailedAsync()
    {
        Snackbar.Add("Codigo não encontrado", Severity.Error, opt =>
        {
            opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
        });

        await JSRuntime.InvokeVoidAsync("playAudio", "audio/training-program-incorrect2-88735.mp3");
    }

    /// <summary>
    /// Returns false without a message when no handling unit has this label. Otherwise the unit
    /// must hold exactly one stock level with Available above zero; for example, two lots in one
    /// unit are rejected as ambiguous.
    /// </summary>
    private async Task<bool> TryLoadLocalProduct(string barcodeText)
    {
        using (LayoutService.BeginBusy())
        {
            HandlingUnit? hu = await HandlingUnitService.FindByLabelCodeAsync(barcodeText);

            if (hu == null)
            {
                return false;
            }

            var stockLevels = (await InventoryService.GetStockLevelsAsync(new InventoryFilter()
            {
                HandlingUnitId = hu.Id
            }, true, true)).Where(x => x.Available > 0).ToList();

            if (stockLevels.Count == 0)
            {
                Snackbar.Add($"Nenhum stock disponível neste volume {hu.HandlingUnitIdentifier}", Severity.Error, opt =>
                {
                    opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                }); //Nenhum stock disponível neste volume
                return false;
            }

            if (stockLevels.Count > 1)
            {
                Snackbar.Add($"Mais de um stock disponível neste volume: {hu.HandlingUnitIdentifier}", Severity.Error, opt =>
                {
                    opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
                });
                return false; //Mais de um stock disponível neste volume
            }

            var stockLevel = stockLevels.First();
            // The replenishment is added with the level's full Quantity, not its Available amount,
            // and the run is then reloaded to recalculate the list.
            await ProductionRunService.AddReplenishmentAsync(productionRunModel.Id!.Value, StockLevelReference.FromStockLevel(stockLevel), stockLevel.Quantity);
            await LoadProductionRunAsync(productionRunModel.Id!.Value);
            Snackbar.Add($"Movimento de entrada realizado com sucesso.", Severity.Info, opt =>
            {
                opt.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow;
            });

            return true;
        }
    }

    /// <summary>
    /// Registered in OnInitializedAsync and removed in Dispose. Declared async void to fit a void
    /// handler, so failures are not passed back to the event store.
    /// </summary>
    private async void HandleDocumentCreated(EntityCreatedEvent<Document, Guid> evt)
    {
        await Update();
    }

    private async void HandleDocumentUpdated(EntityUpdatedEvent<Document, Guid> evt)
    {
        await Update();
    }


    /// <summary>
    /// Removes the same handler instances that were subscribed. Without this, a page that has been
    /// left would keep receiving scans and document events.
    /// </summary>
    public void Dispose()
    {
        LayoutService.OnTextInputAction -= HandleTextInputAction;
        EntityEventStore.UnregisterHandler<EntityCreatedEvent<Document, Guid>>(HandleDocumentCreated);
        EntityEventStore.UnregisterHandler<EntityUpdatedEvent<Document, Guid>>(HandleDocumentUpdated);
    }
}
