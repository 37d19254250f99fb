/*
 * Lists locations from the hub, passing search text, filter and includes by position; null values
 * are sent as null.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiLocationService : ApiServiceBase, ILocationService
    {
        public ApiLocationService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<Location>> GetAllAsync(string? search = null, LocationFilter? filter = null, string[]? includes = null) =>
            Hub.InvokeAsync<List<Location>>("Location_GetAllAsync", search, filter, includes);
    }
}
