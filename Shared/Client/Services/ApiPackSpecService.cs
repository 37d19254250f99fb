/*
 * Implements the pack spec service interface on the hub client base and adds no members of its
 * own.
 */
using Shared.Client.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiPackSpecService : ApiServiceBase, IPackSpecService
    {
        public ApiPackSpecService(IApiHubClient hub)
            : base(hub)
        {
        }
    }
}
