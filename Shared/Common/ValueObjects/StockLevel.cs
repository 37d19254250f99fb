using Shared.Common.Entities;

namespace Shared.Common.ValueObjects
{
    /// <summary>The stock of one product, packaging, lot and handling unit at one location.</summary>
    public class StockLevel
    {
        public Product Product { get; set; } = null!;
        public ProductPackaging? ProductPackaging { get; set; }
        public Lot? Lot { get; set; }
        public HandlingUnit? HandlingUnit { get; set; }
        public Location Location { get; set; } = null!;
        public UOM? UOM { get; set; }
        public decimal Quantity { get; set; }
        public decimal Available { get; set; }
        public string? ProductPackagingLabel { get; set; }
    }
}
