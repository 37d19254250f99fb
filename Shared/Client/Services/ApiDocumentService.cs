/*
 * Maps the document service onto hub calls, one per method, with arguments passed by position. The
 * methods cover listing, counting, lookups by barcode or id, fulfilled quantities per document,
 * saving and status changes.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDocumentService : ApiServiceBase, IDocumentService
    {
        public ApiDocumentService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<Document>> GetAllAsync(string? search = null, DocumentFilter? filter = null, string[]? includes = null) =>
            Hub.InvokeAsync<List<Document>>("Document_GetAllAsync", search, filter, includes);

        /// <summary>
        /// Example: GetAllAsync(filter, includes) becomes Document_GetAllAsync(null, filter,
        /// includes), meaning no search text.
        /// </summary>
        public Task<List<Document>> GetAllAsync(DocumentFilter? filter, string[]? includeProperties) =>
            GetAllAsync(null, filter, includeProperties);

        public Task<int> GetCountAsync(DocumentFilter? filter) =>
            Hub.InvokeAsync<int>("Document_GetCountAsync", filter);

        public Task<Document?> FindByBarcodeAsync(string barcode, string[]? includes = null) =>
            Hub.InvokeAsync<Document?>("Document_FindByBarcodeAsync", barcode, includes);

        public Task<Document?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<Document?>("Document_FindByIdAsync", id, includes);

        /// <summary>
        /// Returns the fulfilled quantity for each document id, keyed by that id.
        /// </summary>
        public Task<Dictionary<Guid, decimal>> GetFulfilledQuantitiesAsync(List<Guid> documentIds) =>
            Hub.InvokeAsync<Dictionary<Guid, decimal>>("Document_GetFulfilledQuantitiesAsync", documentIds);

        /// <summary>
        /// Returns the saved document's id, or null when the server sends none.
        /// </summary>
        public Task<Guid?> SaveDocumentAsync(Document document) =>
            Hub.InvokeAsync<Guid?>("Document_SaveDocumentAsync", document);

        public Task SetDocumentStatusAsync(Guid documentId, string documentStatusCode) =>
            Hub.InvokeAsync("Document_SetDocumentStatusAsync", documentId, documentStatusCode);

        /// <summary>Uses the hub's bulk import, which keeps ids and codes; true when the document was stored.</summary>
        public async Task<bool> ForceCreateAsync(Document document) =>
            await Hub.InvokeAsync<int>("Document_SyncManyAsync", new List<Document> { document }) > 0;
    }
}
