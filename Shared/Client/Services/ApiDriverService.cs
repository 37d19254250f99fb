/*
 * Returns every driver from the hub in one call with no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDriverService : ApiServiceBase, IDriverService
    {
        public ApiDriverService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<Driver>> GetAllAsync() =>
            Hub.InvokeAsync<List<Driver>>("Driver_GetAllAsync");
    }
}
