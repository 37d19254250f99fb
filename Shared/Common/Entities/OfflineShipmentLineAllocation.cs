/*
 * Details part of an offline shipment line; lot and handling unit are held as code or identifier
 * text with a best-before date instead of loaded objects, and no locations are recorded.
 */
namespace Shared.Common.Entities
{
    public class OfflineShipmentLineAllocation
    {
        public Guid? Id { get; set; }
        public Guid? OfflineShipmentLineId { get; set; }
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        public Guid? UOMId { get; set; }
        public UOM? UOM { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public ProductPackaging? ProductPackaging { get; set; }
        public string? LotCode { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public decimal Quantity { get; set; }
        public Guid? HandlingUnitId { get; set; }
        public string? HandlingUnitIdentifier { get; set; }
    }
}
