/*
 * Shows a paged, searchable product table in a dialog and fills in each product's current stock.
 * Changing the search text or the has-stock toggle stores the value and asks the table to reload,
 * which calls ServerReload. ServerReload fetches one page of products, then fetches stock for just
 * those product ids, limited to StockLocation when one is set. Submit returns selectedProduct as
 * the dialog's OK result.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class ProductSearchDialog : ComponentBase
{
    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    public ProductFilter ProductFilter { get; set; }

    [Parameter]
    public Location StockLocation { get; set; }

    [Parameter]
    public bool ShowHasStockFilter { get; set; } = false;

    List<ProductModel> products { get; set; } = [];
    /// <summary>
    /// Starts as an empty ProductModel, so Submit without a pick returns that empty model.
    /// </summary>
    ProductModel selectedProduct { get; set; } = new ProductModel();
    MudTable<ProductModel> _table = null!;
    string _searchTerm = null!;
    bool _hasStock;

    string StockColumnLabel => StockLocation != null ? $"Stock in {StockLocation.Code}" : "Stock (Global)";

    [Inject]
    private IProductService ProductService { get; set; } = default!;

    [Inject]
    private IInventoryService InventoryService { get; set; } = default!;

    private async Task OnHasStockChanged(bool value)
    {
        _hasStock = value;
        // While _table is still null only the field changes, and the next ServerReload uses the
        // new value.
        if (_table != null)
            await _table.ReloadServerData();
    }

    private async Task OnSearch(string text)
    {
        _searchTerm = text;
        if (_table != null)
            await _table.ReloadServerData();
    }

    private async Task<TableData<ProductModel>> ServerReload(TableState state)
    {
        // Works on a clone so setting HasStock never changes the caller's ProductFilter parameter;
        // with no parameter a new filter is used.
        var productFilter = ProductFilter?.GetClone() ?? new ProductFilter();
        // When the toggle is off, HasStock is sent as null rather than false.
        productFilter.HasStock = _hasStock ? true : null;

        // The table counts pages from zero, so table page 0 asks the service for page 1; UOM is
        // named for inclusion with each product.
        var result = await ProductService.GetPaginatedAsync(state.Page + 1, state.PageSize,
            _searchTerm, productFilter, [nameof(Product.UOM)]);

        // Fetch stock for these products
        var productIds = result.Items.Select(p => p.Id.Value).ToList();
        // LocationIds stays null when there is no StockLocation or it has no Id.
        var inventoryFilter = new InventoryFilter
        {
            LocationIds = StockLocation?.Id != null ? [StockLocation.Id.Value] : null,
            ProductIds = productIds
        };
        var productStocks = await InventoryService.GetCurrentStockForProductsAsync(inventoryFilter);

        return new TableData<ProductModel>()
        {
            TotalItems = result.TotalItems,
            Items = result.Items.Select(p =>
            {
                var model = new ProductModel(p);
                // Products with no entry in the stock dictionary show 0, as does a product whose
                // null Id falls back to the default Guid key.
                model.CurrentStock = productStocks.TryGetValue(p.Id.GetValueOrDefault(), out var stock) ? stock : 0;
                return model;
            })
        };
    }

    private void Submit() => MudDialog.Close(DialogResult.Ok(selectedProduct));
    private void Cancel() => MudDialog.Cancel();

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }
}
