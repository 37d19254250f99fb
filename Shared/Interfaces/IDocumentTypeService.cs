/*
 * Contract for fetching document types, optionally narrowed by search text or filter.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface IDocumentTypeService
    {
        Task<List<DocumentType>> GetAllAsync(string? search = null, DocumentTypeFilter? filter = null);
    }
}
