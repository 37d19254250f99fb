/*
 * Fetches the full carrier list from the server through the hub method Carrier_GetAllAsync,
 * sending no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiCarrierService : ApiServiceBase, ICarrierService
    {
        public ApiCarrierService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<Carrier>> GetAllAsync() =>
            Hub.InvokeAsync<List<Carrier>>("Carrier_GetAllAsync");
    }
}
