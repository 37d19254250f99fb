/*
 * Implements the document type and status mapping service interface on the hub client base and
 * adds no members of its own.
 */
using Shared.Client.Interfaces;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDocumentTypeDocumentStatusMappingService : ApiServiceBase, IDocumentTypeDocumentStatusMappingService
    {
        public ApiDocumentTypeDocumentStatusMappingService(IApiHubClient hub)
            : base(hub)
        {
        }
    }
}
