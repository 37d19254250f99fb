/*
 * Lists document types from the hub, passing the optional search text and filter by position; null
 * values are sent as null.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDocumentTypeService : ApiServiceBase, IDocumentTypeService
    {
        public ApiDocumentTypeService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<DocumentType>> GetAllAsync(string? search = null, DocumentTypeFilter? filter = null) =>
            Hub.InvokeAsync<List<DocumentType>>("DocumentType_GetAllAsync", search, filter);
    }
}
