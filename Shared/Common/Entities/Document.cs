/*
 * Document record as exchanged with the hub, including its lines, which start as an empty list.
 * Most references come as a nullable id paired with a nullable navigation object, such as
 * CustomerId and Customer, so a document may carry just the id or the loaded entity as well.
 * Nothing here keeps the two in step. OriginDocument refers to another Document.
 */
namespace Shared.Common.Entities
{
    public class Document
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Barcode { get; set; }
        /// <summary>
        /// Number and Date are not nullable, so they default to 0 and DateTime.MinValue when not
        /// set.
        /// </summary>
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public DateTime? DocDate { get; set; }
        public DateTime? TargetDate { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? ShipmentDate { get; set; }
        public Guid? DocumentTypeId { get; set; }
        public DocumentType? DocumentType { get; set; }
        public string? DocumentTypeCode { get; set; }
        public Guid? DocumentStatusId { get; set; }
        public DocumentStatus? DocumentStatus { get; set; }
        public Guid? SeriesId { get; set; }
        public Series? Series { get; set; }
        public Guid? CustomerId { get; set; }
        public Customer? Customer { get; set; }
        public string? CustomerDocumentReference { get; set; }
        /// <summary>
        /// Unlike the other references, the delivery address has no id property of its own.
        /// </summary>
        public CustomerAddress? DeliveryCustomerAddress { get; set; }
        public Guid? SupplierId { get; set; }
        public Supplier? Supplier { get; set; }
        public string? SupplierDocumentReference { get; set; }
        public Guid? OriginLocationId { get; set; }
        public Location? OriginLocation { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public Location? DestinationLocation { get; set; }
        public Guid? OriginDocumentId { get; set; }
        public Document? OriginDocument { get; set; }
        public Guid? CarrierId { get; set; }
        public Carrier? Carrier { get; set; }
        public Guid? DriverId { get; set; }
        public Driver? Driver { get; set; }
        public Guid? VehicleId { get; set; }
        public Vehicle? Vehicle { get; set; }
        public Guid? TerminalId { get; set; }
        public List<DocumentLine> DocumentLines { get; set; } = [];
    }
}
