using Shared.Common.ValueObjects;

namespace Shared.Common.Models
{
    /// <summary>One handling unit moved into a production run for a replenishment.</summary>
    public class ProductionReplenishmentLineModel
    {
        /// <summary>The stock now at the run (its handling unit identifies the line when scanned).</summary>
        public StockLevel? StockLevel { get; set; }

        public ProductionReplenishmentModel Parent { get; set; } = null!;

        public string? Name { get; set; }

        public decimal Quantity { get; set; }
    }
}
