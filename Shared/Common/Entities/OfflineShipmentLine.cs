/*
 * Holds one line of an offline shipment with the same quantity, unit and conversion fields as a
 * document line, a short line number, and allocations that give lot and handling unit as plain
 * values.
 */
namespace Shared.Common.Entities
{
    public class OfflineShipmentLine
    {
        public Guid? Id { get; set; }
        public Guid? OfflineShipmentId { get; set; }
        public short LineNumber { get; set; }
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        public string? Description { get; set; }
        public decimal OrderedQuantity { get; set; }
        public decimal Quantity { get; set; }
        public Guid? UOMId { get; set; }
        public UOM? UOM { get; set; }
        public Guid? MainUOMId { get; set; }
        public UOM? MainUOM { get; set; }
        /// <summary>
        /// Both parts start at 1 rather than 0.
        /// </summary>
        public decimal UOMToMainNumerator { get; set; } = 1;
        public decimal UOMToMainDenominator { get; set; } = 1;
        public Guid? OriginDocumentId { get; set; }
        public Guid? OriginDocumentLineId { get; set; }
        public List<OfflineShipmentLineAllocation> OfflineShipmentLineAllocations { get; set; } = [];
    }
}
