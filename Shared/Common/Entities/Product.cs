/*
 * Describes a product: code, name and barcode, its unit and default purchase, sales and
 * requisition units, type, stock tracking type, egg production system, and lists of further units
 * and packagings.
 */
namespace Shared.Common.Entities
{
    public class Product
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public string? Barcode { get; set; }
        public Guid? UOMId { get; set; }
        public UOM? UOM { get; set; }
        /// <summary>Default units for purchases, sales and requisitions (orders); null when the product has none.</summary>
        public Guid? PurchaseUOMId { get; set; }
        public UOM? PurchaseUOM { get; set; }
        public Guid? SalesUOMId { get; set; }
        public UOM? SalesUOM { get; set; }
        public Guid? RequisitionUOMId { get; set; }
        public UOM? RequisitionUOM { get; set; }
        public Guid? ProductTypeId { get; set; }
        public ProductType? ProductType { get; set; }
        public Guid? StockTrackingTypeId { get; set; }
        public StockTrackingType? StockTrackingType { get; set; }
        public Guid? EggProductionSystemId { get; set; }
        public EggProductionSystem? EggProductionSystem { get; set; }
        /// <summary>
        /// Both lists start empty, never null, on a new instance; a setter can still assign null.
        /// </summary>
        public List<ProductUom> ProductUoms { get; set; } = [];
        public List<ProductPackaging> ProductPackagings { get; set; } = [];
    }
}
