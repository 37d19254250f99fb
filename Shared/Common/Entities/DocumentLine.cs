/*
 * Holds one line of a document: the product and description, counted and ordered quantities in a
 * chosen unit beside the main unit, links back to the origin line, and the allocations that detail
 * it by lot, packaging, location and handling unit.
 */
namespace Shared.Common.Entities
{
    public class DocumentLine
    {
        public Guid? Id { get; set; }
        public Guid? DocumentId { get; set; }
        public int LineNumber { get; set; }
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        public string? Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal OrderedQuantity { get; set; }
        public Guid? UOMId { get; set; }
        public UOM? UOM { get; set; }
        public Guid? MainUOMId { get; set; }
        public UOM? MainUOM { get; set; }
        /// <summary>
        /// Both parts start at 1, so a line built without them carries 1 and 1 rather than zeros.
        /// </summary>
        public decimal UOMToMainNumerator { get; set; } = 1;
        public decimal UOMToMainDenominator { get; set; } = 1;
        public Guid? OriginDocumentId { get; set; }
        public int? OriginDocumentLineNumber { get; set; }
        public Guid? OriginDocumentLineId { get; set; }
        public long LinkedDocumentLineId { get; set; }
        public List<DocumentLineAllocation> DocumentLineAllocations { get; set; } = [];
    }
}
