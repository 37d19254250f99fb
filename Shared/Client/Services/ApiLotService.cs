/*
 * Lists lots, finds one by id, and saves a lot, returning the id the server assigns, each through
 * one hub call.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiLotService : ApiServiceBase, ILotService
    {
        public ApiLotService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<Lot>> GetAllAsync(string? search = null, LotFilter? filter = null) =>
            Hub.InvokeAsync<List<Lot>>("Lot_GetAllAsync", search, filter);

        public Task<Lot?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<Lot?>("Lot_FindByIdAsync", id, includes);

        public Task<Guid> SaveAsync(Lot lot) =>
            Hub.InvokeAsync<Guid>("Lot_SaveAsync", lot);
    }
}
