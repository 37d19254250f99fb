/*
 * Lets the user pick one customer from a server-paged MudBlazor table and returns it as the dialog
 * result. The search box and the pending-orders switch store their values in fields and trigger a
 * table reload. Each reload calls LoadDataAsync, which builds a filter and queries the customer
 * service. Submit closes with the selected customer and Cancel closes without one.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Server.Client.Dialogs
{
    public partial class CustomerSearchDialog : ComponentBase
    {
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; }

        [Parameter]
        public CustomerFilter? CustomerFilter { get; set; }

        [Parameter]
        public string[]? Includes { get; set; }

        [Parameter]
        public bool ShowHasPendingOrdersFilter { get; set; }

        public List<Customer>? customers { get; set; }
        public Customer? selectedCustomer { get; set; }

        /// <summary>
        /// Set once the table has rendered; until then the change handlers only store the new value
        /// and skip the reload.
        /// </summary>
        private MudTable<Customer>? _table;
        private string _searchTerm = string.Empty;
        private bool _hasPendingOrders;

        [Inject]
        private ICustomerService CustomerService { get; set; } = default!;

        private async Task OnHasPendingOrdersChanged(bool value)
        {
            _hasPendingOrders = value;
            if (_table is not null)
                await _table.ReloadServerData();
        }

        private async Task OnSearchTermChanged(string value)
        {
            _searchTerm = value;
            if (_table is not null)
                await _table.ReloadServerData();
        }

        private async Task<TableData<Customer>> LoadDataAsync(TableState state)
        {
            // Cloning keeps the caller's CustomerFilter parameter unchanged when HasPendingOrders
            // is overwritten, and a missing parameter falls back to an empty filter. An unchecked
            // switch sends null rather than false.
            var filter = CustomerFilter?.GetClone() ?? new CustomerFilter();
            filter.HasPendingOrders = _hasPendingOrders ? true : null;

            // TableState.Page is zero-based, so the first table page is requested as page 1.
            var result = await CustomerService.GetPaginatedAsync(state.Page + 1, state.PageSize, _searchTerm, filter, Includes);
            return new TableData<Customer>
            {
                TotalItems = result.TotalItems,
                Items = result.Items
            };
        }

        private void Submit() => MudDialog.Close(DialogResult.Ok(selectedCustomer));
        private void Cancel() => MudDialog.Cancel();
    }
}
