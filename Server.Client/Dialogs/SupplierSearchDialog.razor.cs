/*
 * Lets the user search for and pick a supplier in a dialog whose table pages on the server. The
 * search box and pending-requests toggle store their values in fields and reload the table. Each
 * load merges them into a copy of the SupplierFilter parameter before calling the supplier
 * service.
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

namespace Server.Client.Dialogs;

public partial class SupplierSearchDialog : ComponentBase
{
    // Parameters
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    public SupplierFilter SupplierFilter { get; set; }

    [Parameter]
    public bool ShowHasPendingRequestsFilter { get; set; }

    // Properties
    public List<Supplier> suppliers { get; set; }
    public Supplier selectedSupplier { get; set; }

    // Services
    [Inject]
    private ISupplierService SupplierService { get; set; }

    private MudTable<Supplier> _table;
    private string? _searchTerm;
    private bool _hasPendingRequests;

    private async Task<TableData<Supplier>> LoadServerData(TableState state)
    {
        // Working on a copy keeps the caller's filter unchanged; a null parameter falls back to a
        // new filter.
        var filterCopy = SupplierFilter?.GetClone() ?? new SupplierFilter();
        // An unticked toggle sends null rather than false, so suppliers are then not filtered by
        // pending requests at all.
        filterCopy.HasPendingRequests = _hasPendingRequests ? true : null;

        // The table's page index starts at 0 and the service gets Page + 1, so the first page is
        // requested as page 1.
        var result = await SupplierService.GetPaginatedAsync(
            page: state.Page + 1,
            pageSize: state.PageSize,
            search: _searchTerm,
            filter: filterCopy,
            includeProperties: null
        );

        return new TableData<Supplier>
        {
            TotalItems = result.TotalItems,
            Items = result.Items
        };
    }

    private async Task OnHasPendingRequestsChanged(bool value)
    {
        _hasPendingRequests = value;
        // Without a table reference the value is only stored, and the next load picks it up.
        if (_table != null)
        {
            await _table.ReloadServerData();
        }
    }

    private async Task OnSearchChanged(string value)
    {
        Console.WriteLine("Search changed: " + value);
        _searchTerm = value;
        if (_table != null)
        {
            await _table.ReloadServerData();
        }
    }

    private void Submit() => MudDialog.Close(DialogResult.Ok(selectedSupplier));
    private void Cancel() => MudDialog.Cancel();
}
