/*
 * A Blazor dialog for editing one allocation of a document line. Edits are held in a model built
 * from the allocation, and confirming closes the dialog with an entity built from that model. When
 * the document's operation type takes stock from its origin location (outgoing, internal or
 * external), initialization loads that product's stock levels there, derives the distinct lots and
 * packagings from them, and points the allocation's lot and packaging at those instances.
 * Otherwise it lists the supplier's egg producer codes. For incoming documents, scanned text
 * reaches the dialog through a host-registered handler and can fill the quantity, supplier lot
 * code and best-before date from GS1 data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Shared.Client.Extensions;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Util;
using Shared.Common.Validators;
using Shared.Interfaces;
using EggProductionSystem = Shared.Common.Entities.EggProductionSystem;
using Document = Shared.Common.Entities.Document;
using Supplier = Shared.Common.Entities.Supplier;

namespace Server.Client.Dialogs;

public partial class DocumentLineAllocationDetailDialog : ComponentBase
{
    /// <summary>
    /// Cascaded dialog instance; it closes the dialog with a result, cancels it, or closes it early
    /// when the required parameters are missing.
    /// </summary>
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = null!;

    [Parameter, EditorRequired] public required Document Document { get; set; }
    [Parameter, EditorRequired] public required DocumentLine DocumentLine { get; set; }
    [Parameter, EditorRequired] public required DocumentLineAllocation DocumentLineAllocation { get; set; }
    [Parameter, EditorRequired] public required List<HandlingUnit> HandlingUnits { get; set; }

    [Parameter, EditorRequired] public required BarcodeProcessor BarcodeProcessor { get; set; }
    /// <summary>
    /// Optional callback through which the host receives HandleTextInputAsync; without it, scanned
    /// text never reaches this dialog.
    /// </summary>
    [Parameter] public Action<Func<string, Task>>? RegisterTextInputHandler { get; set; }

    protected EggProducerCodeValidator EggProducerCodeValidator { get; } = new();
    protected DocumentLineAllocationValidator DocumentLineAllocationValidator { get; } = new();
    protected LotValidator LotValidator { get; } = new();

    /// <summary>
    /// Assigned in OnInitializedAsync only after the parameter check passes, so members that read
    /// it rely on initialization having reached that point.
    /// </summary>
    protected DocumentLineAllocationModel DocumentLineAllocationModel { get; set; } = null!;
    protected List<Lot> Lots = [];
    /// <summary>
    /// Stock of this product at the document's origin location; Lots and ProductPackagings are both
    /// projected from it.
    /// </summary>
    protected List<StockLevel> AllStockLevels = [];

    /// <summary>
    /// Edited quantity minus OriginalQuantity; for example, an ordered quantity of 10 edited down
    /// to 7 gives -3.
    /// </summary>
    protected decimal QuantityDifference => DocumentLineAllocationModel!.Quantity - OriginalQuantity;
    /// <summary>
    /// The sign comes first, then the floor of the absolute value, so -2.7 becomes "-2" and 3.9
    /// becomes "3".
    /// </summary>
    private string QuantityDifferenceStr { get { return $"{(QuantityDifference < 0 ? "-" : "")}{Math.Floor(Math.Abs(QuantityDifference))}"; } }

    private Company _company = null!;

    /// <summary>
    /// Set at the end of initialization to the line's ordered quantity, or to the allocation's
    /// starting quantity when nothing was ordered.
    /// </summary>
    private decimal OriginalQuantity = 0;

    private List<string> EggProducerCodes = [];

    private List<ProductPackaging> ProductPackagings = [];

    /// <summary>
    /// Decides whether initialization loads stock data from the origin location or egg producer
    /// codes from the supplier.
    /// </summary>
    private bool isSourceStock = false;

    [Inject] IUOMService UOMService { get; set; } = null!;
    [Inject] ISupplierService SupplierService { get; set; } = null!;
    [Inject] ISequenceCounterService SequenceCounterService { get; set; } = null!;
    [Inject] ISnackbar Snackbar { get; set; } = null!;
    [Inject] ILotService LotService { get; set; } = null!;
    [Inject] IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] IInventoryService InventoryService { get; set; } = null!;
    [Inject] IHandlingUnitTypeService HandlingUnitTypeService { get; set; } = null!;
    [Inject] IHandlingUnitService HandlingUnitService { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] ICompanyService CompanyService { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        if (this.Document is null || this.DocumentLine is null || this.DocumentLineAllocation is null)
        {
            Snackbar.Add("Erro interno", Severity.Error);
            MudDialog.Close();
            return;
        }

        // The registered handler is the one guarded by _isProcessingBarcode, so overlapping scans
        // are dropped rather than processed concurrently.
        RegisterTextInputHandler?.Invoke(HandleTextInputAsync);

        await HandlingUnitTypeService.GetAllAsync();
        _company = await CompanyService.GetAsync();
        // From here on, edits go to the model; the allocation entity itself is only rebuilt on
        // Submit.
        DocumentLineAllocationModel = new DocumentLineAllocationModel(DocumentLineAllocation);


        this.isSourceStock =
            this.Document.DocumentType.OperationType == OperationType.Outgoing ||
            this.Document.DocumentType.OperationType == OperationType.Internal ||
            this.Document.DocumentType.OperationType == OperationType.External;

        if (this.isSourceStock)
        {
            // Must run before RefreshLots and RefreshProductPackagings, which only project
            // AllStockLevels; it needs Document.OriginLocation to be set.
            await this.RefreshAllStockLevels();

            await RefreshLots();
            await RefreshProductPackagings();

            if (DocumentLineAllocation.Lot != null)
            {
                // A lot without an Id could never match a stock-level lot below, so it is cleared.
                if (DocumentLineAllocation.Lot.Id == null)
                {
                    DocumentLineAllocation.Lot = null;
                }
            }

            if (DocumentLineAllocation.Lot != null)
            {
                Console.WriteLine($"DocumentLineAllocation.Lot.Id: {DocumentLineAllocation.Lot.Id}");
                foreach (var availableLot in Lots)
                {
                    Console.WriteLine($"availableLot.Id: {availableLot.Id}");
                }
                // The lot is rebound by Id to the instance in Lots; if that lot has no stock at
                // the origin location, the result is null and the allocation loses its lot.
                DocumentLineAllocation.Lot = Lots.FirstOrDefault(l => l.Id == DocumentLineAllocation.Lot.Id);
            }

            if (DocumentLineAllocation.ProductPackaging != null)
            {
                // The packaging is rebound by Id to the instance in ProductPackagings, and becomes
                // null when none matches.
                DocumentLineAllocation.ProductPackaging = ProductPackagings.FirstOrDefault(pp => pp.Id == DocumentLineAllocation.ProductPackaging.Id);
            }

            // The model was built before these swaps, so it takes the swapped lot and packaging.
            DocumentLineAllocationModel.Lot = DocumentLineAllocation.Lot;
            DocumentLineAllocationModel.ProductPackaging = DocumentLineAllocation.ProductPackaging;
        }
        else
        {
            // The destination is allways the source warehouse since it is a PO
            RefreshEggproducerCodes();

        }

        // For example, an ordered quantity of 0 with an allocation quantity of 5 gives 5, while an
        // ordered quantity of 12 gives 12.
        OriginalQuantity = DocumentLine!.OrderedQuantity == 0
            ? DocumentLineAllocation!.Quantity
            : DocumentLine.OrderedQuantity;
        StateHasChanged();
    }

    /// <summary>
    /// Appends the codes of every producer site of the document's supplier to EggProducerCodes
    /// without clearing the list first; it runs once, from initialization.
    /// </summary>
    private void RefreshEggproducerCodes()
    {
        // Codes are listed only for lot-tracked products with an egg production system whose lot
        // needs a producer code; an allocation with no lot yet lists none.
        if (DocumentLineAllocation.Product.StockTrackingType!.Code == "lot" &&
            Document.DocumentType!.OperationType != OperationType.Outgoing &&
            DocumentLineAllocation.Lot != null &&
            DocumentLineAllocation.Lot.EggProducerCodeRequirement != PropertyRequirement.NotNeeded &&
            DocumentLineAllocation.Product.EggProductionSystem != null)
        {
            EggProductionSystem eggProductionSystem = DocumentLineAllocation.Product.EggProductionSystem;

            if (eggProductionSystem != null)
            {
                if (Document!.Supplier != null)
                {
                    foreach (var eggProducerSite in Document.Supplier?.EggProducerSites ?? new List<EggProducerSite>())
                    {
                        this.EggProducerCodes.Add(eggProducerSite.Code);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks for a new code in a dialog, loads the supplier with its edit includes, adds a site and
    /// saves it. It then mirrors the site into the document's supplier and the code list and sets
    /// the code on the allocation's lot.
    /// </summary>
    protected async Task OnNewEggProducerCodeClickedAsync()
    {
        StateHasChanged();

        // Returns quietly when the supplier has no site list, the allocation has no lot, or the
        // product has no egg production system.
        if (this.Document.Supplier?.EggProducerSites == null ||
            this.DocumentLineAllocation.Lot == null ||
            this.DocumentLineAllocation.Product?.EggProductionSystem == null)
        {
            return;
        }

        string? eggProducerCode = await ShowEggProducerCodeDialog(DocumentLineAllocation.Product.EggProductionSystem);

        // A null code means the dialog was cancelled or returned something that is not a string.
        if (eggProducerCode == null)
        {
            return;
        }

        try
        {
            Shared.Common.Entities.EggProducerSite eggProducerSite = new Shared.Common.Entities.EggProducerSite()
            {
                SupplierId = this.Document.Supplier!.Id,
                Code = eggProducerCode,
            };

            // The supplier is reloaded from the service, so the site is saved through a fresh
            // entity rather than through the document's copy.
            Shared.Common.Entities.Supplier supplier = await SupplierService.FindByIdAsync((Guid)this.Document.Supplier!.Id, Shared.Util.SupplierUtil.EditIncludes);
            supplier.EggProducerSites.Add(eggProducerSite);
            await SupplierService.SaveAsync(supplier);

            // The local lists change only after the save succeeds, so a failed save leaves them as
            // they were.
            this.Document!.Supplier.EggProducerSites.Add(eggProducerSite);
            this.EggProducerCodes.Add(eggProducerCode);

            this.DocumentLineAllocation!.Lot!.EggProducerCode = eggProducerCode;
        }
        catch (Exception ex)
        {
            Snackbar.Add($"Erro ao adicionar código de produtor: {ex.Message}", Severity.Error);
            return;
        }

        StateHasChanged();
    }

    /// <summary>
    /// Lets the user pick a stock level, then fills the origin location, lot, packaging, handling
    /// unit, UOM and quantity from it; if the search yields nothing, the model is left unchanged.
    /// </summary>
    private async Task ResetUomAsync()
    {
        if (this.DocumentLineAllocationModel is null)
        {
            return;
        }

        StockLevel? stockLevel = await this.SearchStockLevel();

        if (stockLevel is not null)
        {
            this.DocumentLineAllocationModel!.OriginLocation = stockLevel.Location;
            // Lots and packagings are matched by Id, as during initialization: the search dialog
            // loads its own instances, so the select keeps referring to items of its lists.
            this.DocumentLineAllocationModel.Lot = stockLevel.Lot == null ? null : this.Lots.FirstOrDefault(lot => lot.Id == stockLevel.Lot.Id);
            this.DocumentLineAllocationModel.ProductPackaging = stockLevel.ProductPackaging == null ? null : this.ProductPackagings.FirstOrDefault(pp => pp.Id == stockLevel.ProductPackaging.Id);
            this.DocumentLineAllocationModel.OriginHandlingUnit = stockLevel.HandlingUnit;

            // Without a packaging the factor stays 1, so the stock level's quantity is kept as it
            // is, in the stock level's own UOM.
            decimal factor = 1.0M;

            if (this.DocumentLineAllocationModel.ProductPackaging == null)
            {
                this.DocumentLineAllocationModel.UOM = stockLevel.UOM;
            }
            else
            {
                // Finds the product UOM named as the packaging's base UoM; First throws when the
                // product has none, and its ToBaseFactor becomes the divisor below.
                var productUom = this.DocumentLineAllocationModel.Product.ProductUoms.First(x => x.Id == this.DocumentLineAllocationModel.ProductPackaging.BaseUoMId);
                this.DocumentLineAllocationModel.UOM = productUom.UOM;

                factor = productUom.ToBaseFactor;
            }

            decimal quantity = stockLevel.Quantity;
            if (stockLevel.HandlingUnit is not null)
            {
                // Loads what the picked handling unit contains; only a single-entry result changes
                // the quantity and sets the destination unit.
                var handlingUnitContents = await this.InventoryService.GetStockLevelsAsync(new InventoryFilter { HandlingUnitId = stockLevel.HandlingUnit.Id }, true, true);

                // A handling unit will have only one product (lot), so if some exists use that
                if (handlingUnitContents.Count == 1)
                {
                    Console.WriteLine($"handlingUnitContents[0].Quantity: {handlingUnitContents[0].Quantity}");
                    this.DocumentLineAllocationModel.DestinationHandlingUnit = stockLevel.HandlingUnit;

                    quantity = handlingUnitContents[0].Quantity;
                }
            }

            // For example, a quantity of 24 with a factor of 12 gives 2.
            decimal baseQuantity = quantity / factor;

            Console.WriteLine($"factor: {factor}");

            Console.WriteLine($"DocumentLine.OrderedQuantity: {this.DocumentLine.OrderedQuantity}");

            // The quantity is capped at the ordered quantity, when there is one, and raised to at
            // least 1. When nothing is ordered (0) but a destination unit was set, the handling
            // unit's quantity is taken whole.
            if (this.DocumentLine.OrderedQuantity > 0 || this.DocumentLineAllocationModel.DestinationHandlingUnit is not null)
            {
                // For example, with 5 ordered, 8 becomes 5 and 0.5 becomes 1; with nothing ordered
                // and no destination unit, the model's quantity is not touched.
                if (this.DocumentLine.OrderedQuantity > 0)
                {
                    baseQuantity = Math.Min(baseQuantity, this.DocumentLine.OrderedQuantity);
                }
                baseQuantity = Math.Max(baseQuantity, 1.0M);
                this.DocumentLineAllocationModel.Quantity = baseQuantity;
            }
        }
    }

    /// <summary>
    /// Opens a full-screen search filtered to this product and the document's origin location. It
    /// returns null when the model or origin location is missing, the dialog is cancelled, or the
    /// data is not a StockLevel.
    /// </summary>
    private async Task<StockLevel?> SearchStockLevel()
    {
        StockLevel? stockLevel = null;
        if (this.DocumentLineAllocationModel is not null && this.Document.OriginLocation is not null)
        {
            DialogOptions options = new DialogOptions { FullScreen = true };

            InventoryFilter filter = new InventoryFilter
            {
                ProductIds = new List<Guid>(1) { this.DocumentLineAllocationModel.Product.Id!.Value },
                LocationIds = new List<Guid>(1) { this.Document.OriginLocation.Id!.Value },
            };
            DialogParameters<StockLevelSearchDialog> dialogParameters = new()
            {
                { x => x.InventoryFilter, filter }
            };

            IDialogReference dialogRef = await DialogService.ShowAsync<StockLevelSearchDialog>(null, dialogParameters, options);
            // Awaiting Result suspends this method until the search dialog closes.
            DialogResult? inventoryDialogResult = (await dialogRef.Result)!;

            if (inventoryDialogResult != null && inventoryDialogResult.Data != null)
            {
                if (inventoryDialogResult.Data is StockLevel stockLevelResult)
                {
                    stockLevel = stockLevelResult;
                }
            }
        }
        return stockLevel;
    }

    /// <summary>
    /// The boolean arguments are passed the same way as in the handling-unit lookup in
    /// ResetUomAsync.
    /// </summary>
    private async Task RefreshAllStockLevels()
    {
        InventoryFilter filter = new InventoryFilter
        {
            ProductIds = new List<Guid>(1) { this.DocumentLineAllocationModel.ProductId!.Value },
            LocationIds = new List<Guid>(1) { this.Document.OriginLocation!.Id!.Value },
        };

        this.AllStockLevels = await this.InventoryService.GetStockLevelsAsync(filter, true, true);
    }

    private async Task RefreshLots()
    {
        // DistinctBy keeps the first instance found for each lot Id, so every lot appears once and
        // initialization can rebind to it by Id.
        this.Lots = this.AllStockLevels
                        .Where(sl => sl.Lot != null)
                        .Select(sl => sl.Lot!)
                        .DistinctBy(l => l.Id).ToList();
    }

    private async Task RefreshProductPackagings()
    {
        // Packagings are deduplicated by Id in the same way as lots, giving one entry per
        // packaging.
        this.ProductPackagings = this.AllStockLevels
                        .Where(sl => sl.ProductPackaging != null)
                        .Select(sl => sl.ProductPackaging!)
                        .DistinctBy(pp => pp.Id).ToList();
    }

    protected async Task OnBarcodeKeyUpAsync(KeyboardEventArgs args)
    {
        Snackbar.Add("EH! EH! ATENÇÃO!", Severity.Error);
    }

    /// <summary>
    /// Re-renders only when the barcode changed something, that is, when processing returned true.
    /// </summary>
    private async Task HandleTextInputAsync(string text)
    {
        if (await TryProcessBarcodeAsync(text))
        {
            StateHasChanged();
        }
    }

    private async Task<bool> TryProcessBarcodeAsync(string barcodeText)
    {
        // Exchange sets the flag to 1 and returns its old value; an old value of 1 means a scan is
        // still being processed, so this one is dropped with false.
        if (Interlocked.Exchange(ref _isProcessingBarcode, 1) == 1)
        {
            return false;
        }

        try
        {
            return await ProcessBarcodeAsync(barcodeText);
        }
        finally
        {
            // Runs even when processing throws, so the flag can never stay stuck at 1.
            Volatile.Write(ref _isProcessingBarcode, 0);
        }
    }

    /// <summary>
    /// Handles only incoming documents and only GS1 results without a product Id. It returns true
    /// once the quantity step is done, whether or not lot data was then applied.
    /// </summary>
    private async Task<bool> ProcessBarcodeAsync(string barcodeText)
    {
        try
        {
            if (this.Document.DocumentType?.OperationType is null)
            {
                Snackbar.Add($"OperationType is null", Severity.Error);
                return false;
            }

            if (this.Document.DocumentType.OperationType != OperationType.Incoming)
            {
                return false;
            }

            // The supplier Id is passed on as it stands, null when the document has no supplier.
            BarcodeParseResult barcodeParseResult = await this.BarcodeProcessor.ProcessIncoming(
                barcodeText,
                this.Document.Supplier?.Id
            );

            if (barcodeParseResult.ProductId is not null)
            {
                return false;
            }
            else if (barcodeParseResult.BarcodeType != BarcodeType.Gs1 || barcodeParseResult.Gs1Data is null)
            {
                return false;
            }

            // The trade item count wins over the variable count; for example, a null
            // TradeItemCount with a VariableCount of 6 gives 6.
            int? countFromGs1 = barcodeParseResult.Gs1Data.TradeItemCount ?? barcodeParseResult.Gs1Data.VariableCount;

            // The quantity is filled only while it is still 0, so a quantity already entered is
            // not overwritten.
            if (this.DocumentLineAllocationModel.Quantity == 0 && countFromGs1 is not null && countFromGs1 > 0)
            {
                this.DocumentLineAllocationModel.Quantity = countFromGs1.Value;
            }
            
            // Without a lot there is nowhere to put the batch or date, but the quantity step still
            // counts as handled.
            if (this.DocumentLineAllocation.Lot is null)
            {
                return true;
            }
            

            if (!string.IsNullOrWhiteSpace(barcodeParseResult.Gs1Data.BatchOrLot))
            {
                this.DocumentLineAllocation.Lot.SupplierLotCode = barcodeParseResult.Gs1Data.BatchOrLot;
            }

            // The barcode's best-before date is copied only when the lot tracks one and the
            // barcode carries a date.
            if (this.DocumentLineAllocation.Lot.HasBestBeforeDate)
            {
                if (barcodeParseResult.Gs1Data.BestBeforeDate.HasValue)
                {
                    this.DocumentLineAllocation.Lot.BestBeforeDate = barcodeParseResult.Gs1Data.BestBeforeDate;
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Exception in ProcessBarcodeAsync: {ex}");
            Console.WriteLine($"Error processing barcode: {ex.Message}\n{ex.StackTrace}");
            Snackbar.Add($"Erro interno ao ler codigo barras: {ex.Message}", Severity.Error);
            return false;
        }
    }

    /// <summary>
    /// 0 means idle and 1 means a barcode is being processed; it is read and written only through
    /// Interlocked and Volatile.
    /// </summary>
    private int _isProcessingBarcode;

    /// <summary>
    /// Returns the text entered in the new-code dialog, or null when the dialog was cancelled or
    /// returned no string.
    /// </summary>
    private async Task<string?> ShowEggProducerCodeDialog(EggProductionSystem eggProductionSystem)
    {
        DialogOptions dialogOptions = new DialogOptions { Position = DialogPosition.TopCenter };
        DialogParameters<NewEggProducerCodeDialog> dialogParameters = new DialogParameters<NewEggProducerCodeDialog>
        {
            { x => x.EggProductionSystem, eggProductionSystem },
        };

        IDialogReference dialogRef = await DialogService.ShowAsync<NewEggProducerCodeDialog>(null, dialogParameters, dialogOptions);

        DialogResult? dialogResult = await dialogRef.Result;
        if (dialogResult != null && dialogResult.Data != null)
        {
            return dialogResult.Data as string;
        }

        return null;
    }

    /// <summary>
    /// Only triggers a re-render, so the values derived from the model's quantity, such as
    /// QuantityDifference, are shown afresh.
    /// </summary>
    protected void EditQuantity()
    {
        this.StateHasChanged();
    }

    /// <summary>
    /// Returns the allocation as edited in the dialog (a new entity built from the model).
    /// </summary>
    protected void Submit() => MudDialog.Close(DialogResult.Ok(DocumentLineAllocationModel.GetEntity()));

    /// <summary>
    /// Closes the dialog without a result, so none of the edits in the model reach the caller.
    /// </summary>
    protected void Cancel() => MudDialog.Cancel();
}
