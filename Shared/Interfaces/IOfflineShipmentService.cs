/*
 * Contract for listing, counting, finding and saving offline shipments; the finders return null
 * when nothing matches, and the list and find calls load the named related properties.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface IOfflineShipmentService
    {
        Task<List<OfflineShipment>> GetAllAsync(string? search = null, OfflineShipmentFilter? filter = null, string[]? include = null);

        Task<int> GetCountAsync(OfflineShipmentFilter? filter);

        Task<OfflineShipment?> FindByBarcodeAsync(string barcode, string[]? includes = null);

        Task<OfflineShipment?> FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>Creates (Id null) or updates the shipment; returns its id.</summary>
        Task<Guid> SaveAsync(OfflineShipment offlineShipment);
    }
}
