/*
 * Returns every document status from the hub in one call with no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDocumentStatusService : ApiServiceBase, IDocumentStatusService
    {
        public ApiDocumentStatusService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<DocumentStatus>> GetAllAsync() =>
            Hub.InvokeAsync<List<DocumentStatus>>("DocumentStatus_GetAllAsync");
    }
}
