/*
 * Draws the next SSCC or LPN number from server-side counters, with one hub call per number.
 */
using Shared.Client.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiSequenceCounterService : ApiServiceBase, ISequenceCounterService
    {
        public ApiSequenceCounterService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<long> GetNextSsccNumberAsync() =>
            Hub.InvokeAsync<long>("SequenceCounter_GetNextSsccNumberAsync");

        public Task<long> GetNextLpnNumberAsync() =>
            Hub.InvokeAsync<long>("SequenceCounter_GetNextLpnNumberAsync");
    }
}
