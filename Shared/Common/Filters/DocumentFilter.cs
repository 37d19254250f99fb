/*
 * Carries optional criteria for document queries: type, statuses to include or exclude, date,
 * customer and supplier.
 */
namespace Shared.Common.Filters
{
    public class DocumentFilter
    {
        public Guid? DocumentTypeId { get; set; }
        public List<Guid>? DocumentStatusIds { get; set; }
        public List<Guid>? ExcludedDocumentStatusIds { get; set; }
        public DateTime? Date { get; set; }
        public Guid? CustomerId { get; set; }
        public Guid? SupplierId { get; set; }
    }
}
