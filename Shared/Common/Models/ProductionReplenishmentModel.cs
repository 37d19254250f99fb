namespace Shared.Common.Models
{
    /// <summary>
    /// One material a production run needs fed (eggs of its supplies, or what its products consume):
    /// how much it needs, how much has been moved in, and the handling units moved so far.
    /// </summary>
    public class ProductionReplenishmentModel
    {
        public string? Name { get; set; }

        /// <summary>Quantity already moved into the run.</summary>
        public decimal Stock { get; set; }

        /// <summary>Quantity the run needs.</summary>
        public decimal Quantity { get; set; }

        /// <summary>The moved handling units in consumption order (the first one is used first).</summary>
        public List<ProductionReplenishmentLineModel> Lines { get; set; } = [];

        /// <summary>The line consumed first, which cannot be returned while the run is using it.</summary>
        public ProductionReplenishmentLineModel? FirstLineInQueue => Lines.FirstOrDefault();

        /// <summary>The run supplies that consume this material.</summary>
        public List<Guid> ProductionRunSupplyIds { get; set; } = [];

        /// <summary>The run products that consume this material.</summary>
        public List<Guid> ProductionRunProductIds { get; set; } = [];
    }
}
