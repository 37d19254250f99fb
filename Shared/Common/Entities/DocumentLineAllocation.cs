/*
 * Describes one allocation under a document line: a quantity of a product in a unit and optional
 * packaging, tied to a lot, taken from an origin location and handling unit to a destination
 * location and handling unit.
 */
namespace Shared.Common.Entities
{
    public class DocumentLineAllocation
    {
        /// <summary>
        /// Every link appears twice, as an id and as the loaded object, and either may be null.
        /// </summary>
        public Guid? Id { get; set; }
        public Guid? DocumentLineId { get; set; }
        public Guid? ProductId { get; set; }
        public Product? Product { get; set; }
        public Guid? UOMId { get; set; }
        public UOM? UOM { get; set; }
        public Guid? LotId { get; set; }
        public Lot? Lot { get; set; }
        public decimal Quantity { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public ProductPackaging? ProductPackaging { get; set; }
        public Guid? OriginLocationId { get; set; }
        public Location? OriginLocation { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public Location? DestinationLocation { get; set; }
        public Guid? OriginHandlingUnitId { get; set; }
        public HandlingUnit? OriginHandlingUnit { get; set; }
        public Guid? DestinationHandlingUnitId { get; set; }
        public HandlingUnit? DestinationHandlingUnit { get; set; }
    }
}
