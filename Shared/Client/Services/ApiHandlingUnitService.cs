/*
 * Fetches handling units by id, finds one by label code, or saves one and returns its id, each
 * through a single hub call.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiHandlingUnitService : ApiServiceBase, IHandlingUnitService
    {
        public ApiHandlingUnitService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>
        /// ToList enumerates the ids once before the call, so the hub receives a concrete list,
        /// null entries included.
        /// </summary>
        public Task<List<HandlingUnit>> GetByIdsAsync(IEnumerable<Guid?> ids) =>
            Hub.InvokeAsync<List<HandlingUnit>>("HandlingUnit_GetByIdsAsync", ids.ToList());

        public Task<HandlingUnit?> FindByLabelCodeAsync(string labelCode) =>
            Hub.InvokeAsync<HandlingUnit?>("HandlingUnit_FindByLabelCodeAsync", labelCode);

        public Task<Guid> SaveAsync(HandlingUnit handlingUnit) =>
            Hub.InvokeAsync<Guid>("HandlingUnit_SaveAsync", handlingUnit);
    }
}
