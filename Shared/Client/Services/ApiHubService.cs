using Shared.Client.Interfaces;

namespace Shared.Client.Services
{
    public class ApiHubService : ApiServiceBase
    {
        public ApiHubService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>Ids of the terminals that have a hub connection open now.</summary>
        public Task<List<Guid>> GetConnectedTerminalIdsAsync() =>
            Hub.InvokeAsync<List<Guid>>("Hub_GetConnectedTerminalIdsAsync");
    }
}
