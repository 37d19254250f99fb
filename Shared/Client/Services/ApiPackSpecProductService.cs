/*
 * Implements the pack spec product service interface on the hub client base and adds no members of
 * its own.
 */
using Shared.Client.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiPackSpecProductService : ApiServiceBase, IPackSpecProductService
    {
        public ApiPackSpecProductService(IApiHubClient hub)
            : base(hub)
        {
        }
    }
}
