/*
 * Implements the series service interface on the hub client base and adds no members of its own.
 */
using Shared.Client.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiSeriesService : ApiServiceBase, ISeriesService
    {
        public ApiSeriesService(IApiHubClient hub)
            : base(hub)
        {
        }
    }
}
