/*
 * Holds a supplier's id, code and name with the product types it deals in and its egg producer
 * sites; both lists start empty.
 */
namespace Shared.Common.Entities
{
    public class Supplier
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public List<SupplierProductType> SupplierProductTypes { get; set; } = [];
        public List<EggProducerSite> EggProducerSites { get; set; } = [];
    }
}
