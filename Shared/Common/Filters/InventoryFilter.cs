/*
 * Carries optional inventory criteria: one handling unit, lists of locations and products, and one
 * lot.
 */
namespace Shared.Common.Filters
{
    public class InventoryFilter
    {
        public Guid? HandlingUnitId { get; set; }
        public List<Guid>? LocationIds { get; set; }
        public List<Guid>? ProductIds { get; set; }
        public Guid? LotId { get; set; }
    }
}
