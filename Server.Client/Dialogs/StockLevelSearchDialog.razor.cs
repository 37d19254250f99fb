/*
 * Shows stock levels matching the given inventory filter in a dialog table that pages on the
 * client, and returns the chosen row. Each table load fetches the full filtered list, cuts out the
 * requested page and decides whether the packaging column shows.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Server.Client.Services;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Common.Filters;
using System.Runtime.InteropServices.JavaScript;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using MudBlazor.Interfaces;

namespace Server.Client.Dialogs;

public partial class StockLevelSearchDialog : ComponentBase
{
    // Parameters
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    public required InventoryFilter InventoryFilter { get; set; }

    // Properties
    public List<StockLevel> items { get; set; }
    public StockLevel selectedStockLevel { get; set; }

    // Services
    [Inject]
    private IProductService ProductService { get; set; }

    [Inject]
    private IInventoryService InventoryService { get; set; }

    private bool _showProductPackagingColumn;

	private async Task<TableData<StockLevel>> LoadServerData(TableState state)
	{
		var allStockLevels = await InventoryService.GetStockLevelsAsync(InventoryFilter, false, true);

		var totalCount = allStockLevels.Count();

		// Page is zero-based here: page 2 with page size 10 skips 20 items and takes items 21 to
		// 30.
		var paginatedItems = allStockLevels
			.Skip(state.Page * state.PageSize)
			.Take(state.PageSize)
			.ToArray();

		// Checked against the whole list, not just the current page, so the column stays the same
		// across pages; empty labels and the label Each don't count.
		_showProductPackagingColumn = allStockLevels.Any(sl =>
			!string.IsNullOrEmpty(sl.ProductPackagingLabel) && sl.ProductPackagingLabel != "Each");
		
		return new TableData<StockLevel>
		{
			TotalItems = totalCount,
			Items = paginatedItems
		};
	}

    /// <summary>
    /// Submit closes with selectedStockLevel as the Ok result, while Cancel closes without any
    /// data.
    /// </summary>
    private void Submit() => MudDialog.Close(DialogResult.Ok(selectedStockLevel));
    private void Cancel() => MudDialog.Cancel();
}
