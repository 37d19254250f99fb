/*
 * Records a dated quantity of a product at a location, optionally narrowed to a packaging, lot and
 * handling unit, and linked to a document or production run.
 */
namespace Shared.Common.Entities
{
    /// <summary>One movement of stock into (positive) or out of (negative) a location.</summary>
    public class StockMovement
    {
        public Guid? Id { get; set; }
        public DateTime Date { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public Guid? LotId { get; set; }
        public Guid? HandlingUnitId { get; set; }
        public Guid? LocationId { get; set; }
        public Location? Location { get; set; }
        public decimal Quantity { get; set; }
        public Guid? DocumentId { get; set; }
        public Guid? ProductionRunId { get; set; }
    }
}
