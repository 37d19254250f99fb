/*
 * Gives hub access to offline shipments: listing with search, filter and includes, counting by
 * filter, lookup by barcode or id, and saving. Each method makes exactly one call, and the lookups
 * return null when the server finds no match.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiOfflineShipmentService : ApiServiceBase, IOfflineShipmentService
    {
        public ApiOfflineShipmentService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>
        /// The includes parameter is named include here but is sent in the same position as in the
        /// other list calls.
        /// </summary>
        public Task<List<OfflineShipment>> GetAllAsync(string? search = null, OfflineShipmentFilter? filter = null, string[]? include = null) =>
            Hub.InvokeAsync<List<OfflineShipment>>("OfflineShipment_GetAllAsync", search, filter, include);

        public Task<int> GetCountAsync(OfflineShipmentFilter? filter) =>
            Hub.InvokeAsync<int>("OfflineShipment_GetCountAsync", filter);

        public Task<OfflineShipment?> FindByBarcodeAsync(string barcode, string[]? includes = null) =>
            Hub.InvokeAsync<OfflineShipment?>("OfflineShipment_FindByBarcodeAsync", barcode, includes);

        public Task<OfflineShipment?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<OfflineShipment?>("OfflineShipment_FindByIdAsync", id, includes);

        public Task<Guid> SaveAsync(OfflineShipment offlineShipment) =>
            Hub.InvokeAsync<Guid>("OfflineShipment_SaveAsync", offlineShipment);
    }
}
