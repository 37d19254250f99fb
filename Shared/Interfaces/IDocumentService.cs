using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface IDocumentService
    {
        Task<List<Document>> GetAllAsync(string? search = null, DocumentFilter? filter = null, string[]? includes = null);

        /// <summary>Same as <see cref="GetAllAsync(string?, DocumentFilter?, string[]?)"/> for callers naming the includes <c>includeProperties</c>.</summary>
        Task<List<Document>> GetAllAsync(DocumentFilter? filter, string[]? includeProperties);

        Task<int> GetCountAsync(DocumentFilter? filter);

        Task<Document?> FindByBarcodeAsync(string barcode, string[]? includes = null);

        Task<Document?> FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>Quantity already fulfilled per order line id, over the documents made from the given orders.</summary>
        Task<Dictionary<Guid, decimal>> GetFulfilledQuantitiesAsync(List<Guid> documentIds);

        /// <summary>Creates (Id null) or updates the document; returns its id.</summary>
        Task<Guid?> SaveDocumentAsync(Document document);

        Task SetDocumentStatusAsync(Guid documentId, string documentStatusCode);

        /// <summary>Stores a document made elsewhere as it is, keeping its id and code.</summary>
        Task<bool> ForceCreateAsync(Document document);
    }
}
