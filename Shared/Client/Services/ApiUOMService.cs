/*
 * Implements the unit of measure service interface on the hub client base and adds no members of
 * its own.
 */
using Shared.Client.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiUOMService : ApiServiceBase, IUOMService
    {
        public ApiUOMService(IApiHubClient hub)
            : base(hub)
        {
        }
    }
}
