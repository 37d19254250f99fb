/*
 * Describes a lot: its codes, type, series and product, its dates and egg origin details, and for
 * each of those details a requirement saying how far it is needed.
 */
using Shared.Common.Enums;

namespace Shared.Common.Entities
{
    public class Lot
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? SupplierLotCode { get; set; }
        public Guid? LotTypeId { get; set; }
        public LotType? LotType { get; set; }
        public Guid? SeriesId { get; set; }
        public Series? Series { get; set; }
        public Guid? ProductId { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public DateTime? LayDate { get; set; }
        public DateTime? ProductionDate { get; set; }
        public string? EggProducerCode { get; set; }
        public Guid? EggProductionSystemId { get; set; }
        public EggProductionSystem? EggProductionSystem { get; set; }
        public bool HasBestBeforeDate { get; set; }
        /// <summary>
        /// Each requirement defaults to None, the enum's zero value, until set; HasBestBeforeDate
        /// is a flag apart from BestBeforeDateRequirement.
        /// </summary>
        public PropertyRequirement EggProductionSystemRequirement { get; set; }
        public PropertyRequirement EggProducerCodeRequirement { get; set; }
        public PropertyRequirement LayDateRequirement { get; set; }
        public PropertyRequirement ProductionDateRequirement { get; set; }
        public PropertyRequirement BestBeforeDateRequirement { get; set; }
    }
}
