/*
 * Runs three stock queries on the hub with the same InventoryFilter type: stock levels, current
 * stock per product and stock movement history.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiInventoryService : ApiServiceBase, IInventoryService
    {
        public ApiInventoryService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>
        /// byHandlingUnit and onlyPositive are passed as given; how they shape the result is left
        /// to the server.
        /// </summary>
        public Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter filter, bool byHandlingUnit, bool onlyPositive) =>
            Hub.InvokeAsync<List<StockLevel>>("Inventory_GetStockLevelsAsync", filter, byHandlingUnit, onlyPositive);

        /// <summary>
        /// Keyed by product id, with the current stock quantity as the value.
        /// </summary>
        public Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(InventoryFilter filter) =>
            Hub.InvokeAsync<Dictionary<Guid, decimal>>("Inventory_GetCurrentStockForProductsAsync", filter);

        public Task<List<StockMovement>> GetStockHistoryAsync(InventoryFilter filter) =>
            Hub.InvokeAsync<List<StockMovement>>("Inventory_GetStockHistoryAsync", filter);
    }
}
