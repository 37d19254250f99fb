/*
 * Describes a shipment kept offline: its codes and dates, a status code, series and sequence
 * number, the customer and its reference, origin location, carrier, origin document and lines.
 */
using Shared.Common.Enums;

namespace Shared.Common.Entities
{
    public class OfflineShipment
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Barcode { get; set; }
        public DateTime InsertDate { get; set; }
        public DateTime Date { get; set; }
        public DateTime? ShipmentDate { get; set; }
        /// <summary>
        /// Defaults to Pda, the first enum member, when not set.
        /// </summary>
        public OfflineShipmentStatusCode OfflineShipmentStatusCode { get; set; }
        public Guid? SeriesId { get; set; }
        public string? SeriesCode { get; set; }
        /// <summary>
        /// The series is held only as id and code here, with no loaded object.
        /// </summary>
        public int SequenceNumber { get; set; }
        public Guid? CustomerId { get; set; }
        public Customer? Customer { get; set; }
        public string? CustomerDocumentReference { get; set; }
        public Guid? OriginLocationId { get; set; }
        public Location? OriginLocation { get; set; }
        public Guid? CarrierId { get; set; }
        public Carrier? Carrier { get; set; }
        public Guid? OriginDocumentId { get; set; }
        public Document? OriginDocument { get; set; }
        public List<OfflineShipmentLine> OfflineShipmentLines { get; set; } = [];
    }
}
