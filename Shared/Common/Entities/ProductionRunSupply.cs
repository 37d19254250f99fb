using Shared.Common.ValueObjects;

namespace Shared.Common.Entities
{
    /// <summary>An egg supply fed into a production run (status "active" while the grader consumes it).</summary>
    public class ProductionRunSupply
    {
        public Guid? Id { get; set; }
        public Guid? ProductionRunId { get; set; }
        public Guid? ProductionRunSupplyStatusId { get; set; }
        public ProductionRunSupplyStatus? ProductionRunSupplyStatus { get; set; }
        public EggOrigin? EggOrigin { get; set; }
        /// <summary>The egg product fed into the run from this supply.</summary>
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        /// <summary>The lot to feed; null when any lot of the product will do.</summary>
        public Guid? LotId { get; set; }
        public Lot? Lot { get; set; }
        /// <summary>How much of the product the run needs from this supply (product's base unit).</summary>
        public decimal Quantity { get; set; }
    }
}
