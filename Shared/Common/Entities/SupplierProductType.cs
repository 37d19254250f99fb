/*
 * Links a supplier to a product type and says whether it can be purchased.
 */
namespace Shared.Common.Entities
{
    public class SupplierProductType
    {
        public Guid? Id { get; set; }
        public Guid? SupplierId { get; set; }
        public Guid? ProductTypeId { get; set; }
        public bool CanBePurchased { get; set; }
    }
}
