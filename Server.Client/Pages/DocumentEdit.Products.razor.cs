/*
 * Handles the product-related actions of the document editor: choosing products through a search
 * dialog filtered by document type, cancelling the document, creating system lots, adding
 * allocations to a line and tearing down subscriptions and the lease on disposal. Product choices
 * are applied through LoadProductAsync, while the cancel and incoming-allocation paths persist
 * through SaveAsync and, for allocations, reload the saved document with LoadDocumentAsync.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Events;

namespace Server.Client.Pages;

public partial class DocumentEdit : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Builds a ProductFilter from the document type, shows the full-screen search dialog and loads
    /// the chosen product; when the document has no type, nothing happens.
    /// </summary>
    private async Task AddProduct()
    {
        List<Guid>? productTypeIds = null;
        bool showHasStockFilter = false;
        Location? stockLocation = null;

        if (documentModel.DocumentType is not null)
        {
            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                if (documentModel.Supplier is null)
                {
                    // An incoming document without a supplier cannot offer purchasable products,
                    // so no dialog opens.
                    return;
                }
                else
                {
                    // Assumes every purchasable supplier product type carries an id; a null
                    // ProductTypeId would throw here.
                    productTypeIds = documentModel.Supplier.SupplierProductTypes
                        .Where(x => x.CanBePurchased)
                        .Select(x => x.ProductTypeId!.Value)
                        .ToList();
                }
            }
            // Checked after the incoming branch, so an EX document always ends up limited to
            // packaged eggs, even if a supplier list was built above.
            if (documentModel.DocumentType.Code == "EX")
            {
                productTypeIds = new List<Guid> { ProductType.PackagedEggId };
                showHasStockFilter = true;
                stockLocation = documentModel.OriginLocation;
            }
            // GT and MS keep any product types already chosen and only turn on the stock filter,
            // tied to the origin location.
            if (documentModel.DocumentType.Code == "GT" || documentModel.DocumentType.Code == "MS")
            {
                showHasStockFilter = true;
                stockLocation = documentModel.OriginLocation;
            }
            // Products already on a line are excluded so the dialog cannot offer them again; lines
            // without a product are skipped and repeats are collapsed.
            var excludedIds = documentModel.DocumentLines
                        .Where(x => x.ProductId.HasValue)
                        .Select(x => x.ProductId!.Value)
                        .Distinct()
                        .ToList();

            // ProductTypeIds stays null for documents that are neither incoming nor EX.
            var productFilter = new ProductFilter { ExcludedIds = excludedIds, ProductTypeIds = productTypeIds };

            var parameters = new DialogParameters<ProductSearchDialog>
            {
                { x => x.ProductFilter, productFilter },
                { x => x.ShowHasStockFilter, showHasStockFilter },
                { x => x.StockLocation, stockLocation },
            };
            var options = new DialogOptions { FullScreen = true };

            var dialog = await DialogService
                .ShowAsync<ProductSearchDialog>(title: null, parameters: parameters, options: options);

            var result = await dialog.Result;

            // A closed dialog or data that is not a ProductModel leaves the document unchanged.
            if (result != null && result.Data != null
                && result.Data is ProductModel product)
            {
                await LoadProductAsync(product.Id!.Value);
            }
        }

    }

    private async Task Cancel()
    {
        if (documentModel is not null)
        {
            bool? result = await DialogService.ShowMessageBoxAsync(
            "Cancelar Documento",
            @"Tem a certeza que quer cancelar o documento?",
            yesText: "Sim",
            noText: "Não");

            if (result == true)
            {
                // Saves with the cancelled status; only a non-null response counts as success, so
                // a failed save keeps the user on the page.
                var response = await SaveAsync(canceledDocumentStatus);

                if (response is not null)
                {
                    Snackbar.Add("Documento Cancelado!", Severity.Success, config =>
                    {
                        config.ShowCloseIcon = true;
                        // Duration is in milliseconds, so the snackbar shows for two seconds.
                        config.VisibleStateDuration = 2000;
                    });
                    GoBack();
                }
            }
        }
    }

    private async Task<Lot> CreateLotForProduct(Guid productId, DateTime? bestBeforeDate = null)
    {
        // First throws if LotTypes has no system lot type.
        var lotType = LotTypes.First(x => x.IsSystemLotType);
        var lot = new Lot
        {
            LotType = lotType,
            SeriesId = documentModel.SeriesId,
            ProductId = productId,
            SupplierLotCode = string.Empty,
            BestBeforeDate = bestBeforeDate,
            EggProductionSystemRequirement = PropertyRequirement.None,
            EggProducerCodeRequirement = PropertyRequirement.None,
            LayDateRequirement = PropertyRequirement.None,
            ProductionDateRequirement = PropertyRequirement.None,
            BestBeforeDateRequirement = PropertyRequirement.Optional
        };

        // The lot is stored immediately and then read back by its id, so callers get the stored
        // version rather than the local object.
        var lotId = await LotService.SaveAsync(lot);
        return await LotService.FindByIdAsync(lotId);
    }

    /// <summary>
    /// The lot is created as above and then carries the supplier's lot code (e.g. the batch read
    /// from a GS1 label); the code reaches the server with the next document save.
    /// </summary>
    private async Task<Lot> CreateLotForProduct(Product product, string? supplierLotCode)
    {
        var lot = await CreateLotForProduct(product.Id!.Value);
        lot.SupplierLotCode = supplierLotCode ?? string.Empty;
        return lot;
    }

    /// <summary>
    /// Unsubscribes the same handlers the component registered so events stop reaching it, disposes
    /// the timer if one exists and releases the document lease if one is held.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        LayoutService.OnTextInputAction -= HandleTextInputAction;
        LayoutService.Connected -= RenewDocumenLease;
        EntityEventStore.UnregisterHandler<EntityUpdatedEvent<Document, Guid>>(OnDocumentUpdatedAsync);
        EntityEventStore.UnregisterHandler<EntitiesChangedEvent<Supplier, Guid>>(OnSupplierUpsertedAsync);

        if (_timer is not null)
        {
            await _timer.DisposeAsync();
        }

        if (documentLease is not null)
        {
            await DocumentLeaseStore.ReleaseAsync(documentLease);
        }
    }

    private async Task HandleAddDocumentLineAllocationClick(DocumentLineModel documentLineModel)
    {
        if (documentLineModel.Product is not null)
        {
            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                // For incoming documents a new lot is created and saved before the detail dialog
                // opens, so it exists even if the dialog returns null.
                var documentLineAllocation = await ShowDocumentLineAllocationDetailDialog(new DocumentLineAllocation
                {
                    Product = documentLineModel.Product.GetEntity(),
                    UOM = documentLineModel.UOM,
                    Lot = await CreateLotForProduct(documentLineModel.Product.GetEntity(), null)
                }, documentLineModel.GetEntity());

                if (documentLineAllocation is not null)
                {
                    var documentLineAllocationModels = new List<DocumentLineAllocationModel>();
                    var documentLineAllocationModel = new DocumentLineAllocationModel(documentLineAllocation);
                    documentLineAllocationModels.Add(documentLineAllocationModel);

                    // AutoPack splits the quantity into single-unit allocations: for quantity 3
                    // the first becomes 1 and the loop runs for i = 1 and 2, adding two clones,
                    // three allocations of 1 in all; for 2.5 it also yields three.
                    if (documentLineAllocationModel.SelectedUomOption.AutoPack)
                    {
                        decimal packQuantity = documentLineAllocationModel.Quantity;
                        Console.WriteLine($"packQuantity: {packQuantity}");
                        documentLineAllocationModel.Quantity = 1;
                        for (int i = 1; i < packQuantity; i++)
                        {
                            // Cloned after Quantity is set to 1, so each copy carries quantity 1.
                            var clonedDLA = documentLineAllocationModel.GetEntity().GetClone();
                            documentLineAllocationModels.Add(new DocumentLineAllocationModel(clonedDLA));
                        }
                        foreach (var dlam in documentLineAllocationModels)
                        {
                            // Each allocation gets its own handling unit; when creation returns
                            // null, that allocation keeps no destination handling unit.
                            var handlingUnit = await TryCreateHandlingUnitAsync();
                            if (handlingUnit is not null)
                            {
                                HandlingUnits.Add(handlingUnit);
                                dlam.DestinationHandlingUnit = handlingUnit;
                            }
                        }
                    }

                    foreach (var dlam in documentLineAllocationModels)
                    {
                        documentLineModel.DocumentLineAllocations.Add(dlam);
                    }

                    // Line quantity is recomputed only after every new allocation is attached.
                    documentLineModel.RecalculateQuantity();

                    var savedId = await SaveAsync();

                    if (savedId is not null)
                    {
                        // Reloading from the saved id replaces local models with the persisted
                        // state.
                        await LoadDocumentAsync(savedId.Value);
                    }
                }
            }
            else if (documentModel.DocumentType.OperationType == OperationType.External
                    || documentModel.DocumentType.OperationType == OperationType.Internal
                    || documentModel.DocumentType.OperationType == OperationType.Outgoing)
            {
                // Outgoing, internal and external documents draw from existing stock: the chosen
                // stock level supplies the packaging, lot, handling unit and quantity passed to
                // LoadProductAsync.
                var stockLevel = await SearchStockLevel(documentLineModel.Product.GetEntity());

                if (stockLevel is not null)
                {
                    await LoadProductAsync(stockLevel.Product.Id!.Value, stockLevel.ProductPackaging?.Id,
                            stockLevel.Lot, stockLevel.HandlingUnit, stockLevel.Quantity, true);
                }
            }
        }
    }
}
