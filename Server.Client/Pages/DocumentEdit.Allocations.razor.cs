/*
 * Loads a document by id or by barcode into the page model, sends scanned text to an open dialog
 * or to barcode handling, and adds, duplicates and edits line allocations. Loading wraps the
 * entity in a DocumentModel, points the selection at the reloaded line and fetches the handling
 * units that allocations use as destinations. Adding a product finds or creates the line for that
 * product, picks a unit option and proposes an allocation with a normalised, clamped quantity.
 * That allocation is committed only when the detail dialog returns one. Duplicating puts a copy
 * into a new handling unit, then saves, reloads and prints that unit.
 */
using Blazored.LocalStorage;
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Services;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Events;
using Shared.Services;
using Shared.Util;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using Document = Shared.Common.Entities.Document;
using Location = Shared.Common.Entities.Location;
using Severity = MudBlazor.Severity;

namespace Server.Client.Pages;

public partial class DocumentEdit : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Loads by id with the extended includes, sharing all post-load handling with the barcode
    /// overload through LoadDocumentAsyncCore.
    /// </summary>
    private async Task LoadDocumentAsync(Guid id, bool isLocked = false)
    {
        await LoadDocumentAsyncCore(
            () => DocumentService.FindByIdAsync(id, DocumentUtil.ExtendedIncludes),
            isLocked
        );
    }

    /// <summary>
    /// Same as the id overload, but the lookup is by barcode.
    /// </summary>
    private async Task LoadDocumentAsync(string barcode, bool isLocked = false)
    {
        await LoadDocumentAsyncCore(
            () => DocumentService.FindByBarcodeAsync(barcode, DocumentUtil.ExtendedIncludes),
            isLocked
        );
    }

    /// <summary>
    /// When the lookup returns null, it shows an error and calls GoBack before documentModel is
    /// replaced, so the previous model stays in place.
    /// </summary>
    private async Task LoadDocumentAsyncCore(Func<Task<Document?>> loadDocument, bool isLocked = false)
    {
        var document = await loadDocument();

        if (document == null)
        {
            Snackbar.Add("Erro interno: Documento não encontrado", Severity.Error);
            GoBack();
            return;
        }

        documentModel = new DocumentModel(document);
        // Selection is by reference: point it at the reloaded line of the same product.
        Guid? selectedProductId = selectedLine?.Product.Id;
        selectedLine = selectedProductId is null ? null : documentModel.DocumentLines.FirstOrDefault(dl => dl.Product.Id == selectedProductId);

        // isLocked can only force the lock on; passing false leaves whatever lock state the new
        // model already has.
        if (isLocked)
        {
            documentModel.IsLocked = true;
        }

        // Only destination handling units are gathered, and an id shared by several allocations
        // appears more than once. The HandlingUnits list is replaced as a whole by the result.
        var huIds = documentModel.DocumentLines
            .SelectMany(dl => dl.DocumentLineAllocations)
            .Where(a => a.DestinationHandlingUnit != null)
            .Select(a => a.DestinationHandlingUnit!.Id)
            .ToList();

        HandlingUnits = await HandlingUnitService.GetByIdsAsync(huIds);
        StateHasChanged();
    }

    /// <summary>
    /// Runs as a fire-and-forget handler, so callers cannot await it or observe its exceptions. In
    /// view mode all input is ignored.
    /// </summary>
    private async void HandleTextInputAction(string text)
    {
        if (isViewMode)
        {
            return;
        }

        // check if dialog is present
        if (_dialogTextInputHandler != null)
        {
            // While a dialog has registered a handler, scanned text goes to it instead of the
            // barcode flow.
            await _dialogTextInputHandler(text);
        }
        else
        {
            // The page re-renders only when TryProcessBarcodeAsync reports that it handled the
            // text.
            bool handled = await TryProcessBarcodeAsync(text);
            if (handled)
            {
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Scans and searches name the product first and its packaging second; without a quantity one
    /// unit is proposed.
    /// </summary>
    private Task LoadProductAsync(Guid productId, Guid? productPackagingId = null, Lot? lot = null, HandlingUnit? originHandlingUnit = null, decimal quantity = 1, bool confirm = true)
        => AddNewDocumentLineAllocation(productId, lot, originHandlingUnit, productPackagingId, quantity, confirm);

    /// <summary>
    /// An unknown product id returns without any message or change.
    /// </summary>
    private async Task AddNewDocumentLineAllocation(Guid productId, Lot? lot, HandlingUnit? originHandlingUnit, Guid? productPackagingId, decimal quantity, bool confirm = true)
    {
        var product = await ProductService.FindByIdAsync(productId, Shared.Util.ProductUtil.MinimalIncludes);
        if (product == null)
        {
            return;
        }

        var selectedProductModel = new ProductModel(product);

        // Lines are matched by product id, so each product has at most one line in the document.
        var documentLine = documentModel!.DocumentLines.FirstOrDefault(x => x.Product.Id == productId);
        var isDocumentLineNew = false;

        if (documentLine == null)
        {
            Console.WriteLine("documentLine is null");

            // The extra-product confirmation is asked only when confirm is true and at least one
            // existing line's product has RequiresUomFrom set.
            if (confirm && documentModel!.DocumentLines.Any(dl => dl.Product.RequiresUomFrom is not null))
            {
                // show message box
                var result = await DialogService.ShowMessageBoxAsync(
                    "Adicionar produto extra?",
                    $"O produto {selectedProductModel.Name} não está reservado para este documento.\n Tem a certeza de que o quer adicionar??",
                    yesText: "Sim",
                    noText: "Não"
                );
                if (result != true)
                {
                    return;
                }
            }

            documentLine = new DocumentLineModel
            {
                Product = selectedProductModel,
            };
            // The default unit option comes from the product's UomFrom. Incoming and outgoing
            // documents replace it with the purchase or sales option, and keep it when the
            // product has none.
            var selectedUomOption = documentLine.UomOptions.FirstOrDefault(uo => uo.Uom.Id == selectedProductModel.UomFrom.Id);
            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                selectedUomOption = documentLine.PurchaseUomOptions.FirstOrDefault(uo => uo.Uom.Id == selectedProductModel.PurchaseUomFrom?.Id) ?? selectedUomOption;
            }
            if (documentModel.DocumentType.OperationType == OperationType.Outgoing)
            {
                selectedUomOption = documentLine.SalesUomOptions.FirstOrDefault(uo => uo.Uom.Id == selectedProductModel.SalesUomFrom?.Id) ?? selectedUomOption;
            }
            documentLine.SelectedUomOption = selectedUomOption;
            // The new line is not added to the document yet; that waits for the dialog to return
            // an allocation.
            isDocumentLineNew = true;
        }

        // Reading the same origin handling unit twice on one line only warns. Any new line built
        // above is discarded.
        if (originHandlingUnit != null && documentLine.DocumentLineAllocations.FirstOrDefault(dla => dla.OriginHandlingUnit?.Id == originHandlingUnit.Id) != null)
        {
            Snackbar.Add("Volume já lido", Severity.Warning);
            return;
        }

        // A lot is created automatically only when online, the tracking type code is "lot" and no
        // lot was passed in.
        if (!_offlineMode && selectedProductModel.StockTrackingType.Code == "lot" && lot == null)
        {
            lot = await CreateLotForProduct(selectedProductModel.GetEntity(), null);
        }

        ProductPackagingModel? productPackaging = null;
        if (productPackagingId != null)
        {
            // First throws if the packaging id is not among the product's packagings, and also
            // when the product has none.
            productPackaging = (selectedProductModel.ProductPackagings ?? new ObservableCollection<ProductPackagingModel>()).First(a => a.Id == productPackagingId);
        }

        Console.WriteLine($"quantity: {quantity}");
        Console.WriteLine($"ToBaseFactor: {documentLine.SelectedUomOption!.ToBaseFactor}");
        // The quantity is divided by the unit's ToBaseFactor. For example, 12 with a factor of 6
        // gives 2, and an OrderedQuantity of 1.5 then caps it to 1.5. With 3 and a factor of 6 the
        // result is 0.5, which the floor below raises to 1. The floor is applied after the cap, so
        // the result can exceed an OrderedQuantity below 1.
        var normalizedQuantity = quantity / documentLine.SelectedUomOption!.ToBaseFactor;
        Console.WriteLine($"normalizedQuantity: {normalizedQuantity}");
        // Only limit by OrderedQuantity if it's set (greater than 0)
        if (documentLine.OrderedQuantity > 0)
        {
            normalizedQuantity = Math.Min(normalizedQuantity, documentLine.OrderedQuantity);
            Console.WriteLine($"normalizedQuantity2: {normalizedQuantity}");
        }

        normalizedQuantity = Math.Max(normalizedQuantity, 1);
        // Origin and destination handling unit are the same, so a scanned unit stays as it is
        // instead of being repacked.
        var documentLineAllocation = new DocumentLineAllocationModel()
        {
            OriginLocation = documentModel.OriginLocation,
            Product = selectedProductModel,
            Lot = lot,
            OriginHandlingUnit = originHandlingUnit,
            DestinationHandlingUnit = originHandlingUnit,
            ProductPackaging = productPackaging?.GetEntity(),
            Quantity = normalizedQuantity,
            UOM = documentLine.UOM,
            SelectedUomOption = documentLine.SelectedUomOption
        };


        // The allocation is added only when the detail dialog returns a result, and it is the
        // dialog's returned entity that is added, so edits made inside the dialog are kept.
        var newDocumentLineAllocation = await ShowDocumentLineAllocationDetailDialog(documentLineAllocation.GetEntity(), documentLine.GetEntity());
        if (newDocumentLineAllocation != null)
        {
            // The line total is recalculated after the add, and only then is a new line attached
            // to the document and selected.
            documentLine.DocumentLineAllocations.Add(new DocumentLineAllocationModel(newDocumentLineAllocation));
            documentLine.RecalculateQuantity();
            if (isDocumentLineNew)
            {
                documentModel.DocumentLines.Add(documentLine);
            }
            SelectDocumentLine(documentLine);
        }
    }

    /// <summary>
    /// Only allocations with a destination handling unit and no origin unit are duplicated; any
    /// other allocation is ignored without a message.
    /// </summary>
    private async Task HandleDuplicateDocumentLineAllocationClick((DocumentLineModel, DocumentLineAllocationModel) data)
    {
        var documentLine = data.Item1;
        var documentLineAllocation = data.Item2;

        if (documentLineAllocation.OriginHandlingUnit == null && documentLineAllocation.DestinationHandlingUnit != null)
        {
            var newDocumentLineAllocationEntity = documentLineAllocation.GetEntity().GetClone()!;
            // The cleared Id makes the clone a new record when saved. The destination is cleared
            // here and set to the new unit below.
            newDocumentLineAllocationEntity.Id = null;
            newDocumentLineAllocationEntity.DestinationHandlingUnit = null;

            // The new unit reuses the source unit's PackSpec. A null result aborts before anything
            // has been modified.
            var newHandlingUnit = await TryCreateHandlingUnitAsync(documentLineAllocation.DestinationHandlingUnit!.PackSpec);

            if (newHandlingUnit == null)
            {
                return;
            }

            HandlingUnits.Add(newHandlingUnit);

            newDocumentLineAllocationEntity.DestinationHandlingUnit = newHandlingUnit;
            documentLine!.DocumentLineAllocations.Add(new DocumentLineAllocationModel(newDocumentLineAllocationEntity));

            documentLine.RecalculateQuantity();

            // The id is kept because LoadDocumentAsync replaces both the model and HandlingUnits,
            // so the reloaded unit must be found again by id.
            var huGuid = newHandlingUnit.Id!.Value;

            // save document
            var savedDocumentId = await SaveAsync();

            // If the save fails, the method stops without reloading or printing, and the in-memory
            // line keeps the new allocation and unit.
            if (!savedDocumentId.HasValue)
            {
                return;
            }

            await LoadDocumentAsync(savedDocumentId.Value);

            var handlingUnit = HandlingUnits.FirstOrDefault(x => x.Id == huGuid);
            if (handlingUnit != null)
            {
                await TryPrintHandlingUnit(handlingUnit);
            }
        }
    }

    private async Task HandleEditDocumentLineAllocationClick((DocumentLineModel, DocumentLineAllocationModel) data)
    {
        var documentLine = data.Item1;
        var documentLineAllocation = data.Item2;

        // The dialog edits a copy, so Cancelar leaves the allocation as it was.
        var result = await ShowDocumentLineAllocationDetailDialog(documentLineAllocation.GetEntity().GetClone()!, documentLine.GetEntity());

        if (result != null)
        {
            // IndexOf compares by reference. If this instance is no longer in the list, the
            // dialog's result is dropped.
            var index = documentLine.DocumentLineAllocations.IndexOf(documentLineAllocation);
            if (index != -1)
            {
                documentLine.DocumentLineAllocations[index] = new DocumentLineAllocationModel(result);
                documentLine.RecalculateQuantity();
                StateHasChanged();
            }
        }
    }
}
