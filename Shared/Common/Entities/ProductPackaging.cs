/*
 * Describes a packaging of a product: name, GTIN, base unit, the quantity it holds and a default
 * flag; Quantity starts at 1.
 */
namespace Shared.Common.Entities
{
    public class ProductPackaging
    {
        public Guid? Id { get; set; }
        public Guid? ProductId { get; set; }
        public string? Name { get; set; }
        public string? GTIN { get; set; }
        public Guid? BaseUoMId { get; set; }
        public decimal Quantity { get; set; } = 1;
        public bool IsDefault { get; set; }
    }
}
