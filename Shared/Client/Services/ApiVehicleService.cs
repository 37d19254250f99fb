/*
 * Returns every vehicle from the hub in one call with no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiVehicleService : ApiServiceBase, IVehicleService
    {
        public ApiVehicleService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<Vehicle>> GetAllAsync() =>
            Hub.InvokeAsync<List<Vehicle>>("Vehicle_GetAllAsync");
    }
}
