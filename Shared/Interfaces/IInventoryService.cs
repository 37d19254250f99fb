using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces
{
    public interface IInventoryService
    {
        /// <summary>
        /// Stock per product, packaging, lot and location; <paramref name="byHandlingUnit"/> keeps one row per
        /// handling unit (otherwise handling units are summed and left null); <paramref name="onlyPositive"/>
        /// leaves out rows whose quantity is not above zero.
        /// </summary>
        Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter filter, bool byHandlingUnit, bool onlyPositive);

        /// <summary>Current stock quantity per product id.</summary>
        Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(InventoryFilter filter);

        /// <summary>Matching stock movements, oldest first.</summary>
        Task<List<StockMovement>> GetStockHistoryAsync(InventoryFilter filter);
    }
}
