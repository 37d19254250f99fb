namespace Shared.Common.Entities
{
    /// <summary>A product a production run packs (state "inProgress" while it is being packed).</summary>
    public class ProductionRunProduct
    {
        public Guid? Id { get; set; }
        public Guid? ProductionRunId { get; set; }
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        public Guid? ProductionStateId { get; set; }
        public ProductionState? ProductionState { get; set; }
        /// <summary>The material (e.g. cartons) packing this product consumes from replenished stock; null when none.</summary>
        public Guid? MaterialProductId { get; set; }
        public Product? MaterialProduct { get; set; }
        /// <summary>How much of the material the run needs for this product (material's base unit).</summary>
        public decimal MaterialQuantity { get; set; }
    }
}
