// Stand-in for the scan terminal's API server: the supplier's own code for one of our products (server-side data).
namespace ApiServer
{
    /// <summary>How a supplier labels one of our products: its reference and/or its GTIN.</summary>
    public class ProductSupplierCode
    {
        public Guid? Id { get; set; }
        public Guid? SupplierId { get; set; }
        public Guid? ProductId { get; set; }
        public string? Reference { get; set; }
        public string? GTIN { get; set; }
    }
}
