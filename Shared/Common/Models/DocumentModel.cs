/*
 * Wraps a document for editing with change notification and turns it back into an entity.
 * Assigning Document, directly or through the constructor or implicit conversion, runs Load, which
 * copies every field and builds one DocumentLineModel per line, then signals that all properties
 * changed. Editable links update their ids as they change, and fields with no property are carried
 * through unchanged. GetEntity gathers the fields, builds the line entities, stamps them with the
 * document id and numbers any unnumbered lines. The lease and lock flag sit outside this round
 * trip.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class DocumentModel : ObservableObject
    {
        /// <summary>
        /// The entity last assigned, kept as given; GetEntity never reads it.
        /// </summary>
        private Document? _document;
        private DocumentLease? _documentLease;
        private Guid? _id;
        private string? _code;
        /// <summary>
        /// The barcode, the dates, delivery address, origin document and terminal id have no
        /// property: Load fills them and GetEntity writes them back unchanged.
        /// </summary>
        private string? _barcode;
        private int _number;
        private DateTime _date;
        private DateTime? _docDate;
        private DateTime? _targetDate;
        private DateTime _dateCreated;
        private DateTime? _shipmentDate;
        /// <summary>
        /// Kept beside the type so GetEntity can send the code even when only the code was loaded.
        /// </summary>
        private string? _documentTypeCode;
        private DocumentType? _documentType;
        private Guid? _documentTypeId;
        private DocumentStatus? _documentStatus;
        private Guid? _documentStatusId;
        private Series? _series;
        private Guid? _seriesId;
        private CustomerModel? _customer;
        private Guid? _customerId;
        private string? _customerDocumentReference;
        private CustomerAddress? _deliveryCustomerAddress;
        private Supplier? _supplier;
        private Guid? _supplierId;
        private string? _supplierDocumentReference;
        private Location? _originLocation;
        private Guid? _originLocationId;
        private Location? _destinationLocation;
        private Guid? _destinationLocationId;
        private Guid? _originDocumentId;
        private Document? _originDocument;
        private Carrier? _carrier;
        private Guid? _carrierId;
        private Driver? _driver;
        private Guid? _driverId;
        private Vehicle? _vehicle;
        private Guid? _vehicleId;
        private Guid? _terminalId;
        /// <summary>
        /// Not loaded from or written to the entity; Load leaves it and the lease as they were.
        /// </summary>
        private bool _isLocked;

        /// <summary>
        /// Starts empty: no Load runs, so Document is null and DocumentLines is an empty
        /// collection; GetEntity then returns a document with no lines.
        /// </summary>
        public DocumentModel()
        {
        }

        public DocumentModel(Document document)
        {
            Document = document;
        }

        /// <summary>
        /// Lets a Document be passed where a DocumentModel is expected; a null document gives a
        /// model loaded from a new empty Document, never null.
        /// </summary>
        public static implicit operator DocumentModel(Document document)
        {
            return new DocumentModel(document);
        }

        /// <summary>
        /// The entity the model was loaded from (null for a model built empty). Setting it loads the
        /// entity's data into the model; edits are read back with GetEntity, not from here.
        /// </summary>
        public Document? Document
        {
            get => _document;
            set
            {
                _document = value;
                // Loading a null resets every field to what a new Document holds, rather than
                // keeping the previous document's values.
                Load(value ?? new Document());
                // Load writes fields directly, so no single property raises its own event; the
                // empty name tells bindings every property, including the replaced DocumentLines,
                // may have changed.
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>The lease another terminal (or this one) holds on the document, when listed with one.</summary>
        public DocumentLease? DocumentLease
        {
            get => _documentLease;
            set => SetProperty(ref _documentLease, value);
        }

        /// <summary>
        /// Read-only: id and code come only from Load.
        /// </summary>
        public Guid? Id => _id;

        public string? Code => _code;

        /// <summary>The document's number; null until the document has been saved and numbered.</summary>
        public string? DocumentNo => _number > 0 ? _number.ToString() : null;

        public DocumentType? DocumentType
        {
            get => _documentType;
            set
            {
                // The type code follows the new type's code; a null type clears both id and code.
                if (SetProperty(ref _documentType, value))
                {
                    _documentTypeId = value?.Id;
                    _documentTypeCode = value?.Code;
                }
            }
        }

        public DocumentStatus? DocumentStatus
        {
            get => _documentStatus;
            set
            {
                if (SetProperty(ref _documentStatus, value))
                {
                    _documentStatusId = value?.Id;
                }
            }
        }

        public Series? Series
        {
            get => _series;
            set
            {
                if (SetProperty(ref _series, value))
                {
                    // Routed through SeriesId's private setter so listeners to SeriesId are
                    // notified too, unlike the other id fields.
                    SeriesId = value?.Id;
                }
            }
        }

        public Guid? SeriesId
        {
            get => _seriesId;
            private set => SetProperty(ref _seriesId, value);
        }

        public CustomerModel? Customer
        {
            get => _customer;
            set
            {
                if (SetProperty(ref _customer, value))
                {
                    // The id is read from the CustomerModel, which keeps the id it was built with.
                    _customerId = value?.Id;
                }
            }
        }

        public string? CustomerDocumentReference
        {
            get => _customerDocumentReference;
            set => SetProperty(ref _customerDocumentReference, value);
        }

        public Supplier? Supplier
        {
            get => _supplier;
            set
            {
                if (SetProperty(ref _supplier, value))
                {
                    _supplierId = value?.Id;
                }
            }
        }

        public string? SupplierDocumentReference
        {
            get => _supplierDocumentReference;
            set => SetProperty(ref _supplierDocumentReference, value);
        }

        public Location? OriginLocation
        {
            get => _originLocation;
            set
            {
                if (SetProperty(ref _originLocation, value))
                {
                    _originLocationId = value?.Id;
                }
            }
        }

        public Location? DestinationLocation
        {
            get => _destinationLocation;
            set
            {
                if (SetProperty(ref _destinationLocation, value))
                {
                    _destinationLocationId = value?.Id;
                }
            }
        }

        public Carrier? Carrier
        {
            get => _carrier;
            set
            {
                if (SetProperty(ref _carrier, value))
                {
                    _carrierId = value?.Id;
                }
            }
        }

        public Driver? Driver
        {
            get => _driver;
            set
            {
                if (SetProperty(ref _driver, value))
                {
                    _driverId = value?.Id;
                }
            }
        }

        public Vehicle? Vehicle
        {
            get => _vehicle;
            set
            {
                if (SetProperty(ref _vehicle, value))
                {
                    _vehicleId = value?.Id;
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by every Load, so a reference to it is only current until Document
        /// is next assigned.
        /// </summary>
        public ObservableCollection<DocumentLineModel> DocumentLines { get; private set; } = [];

        /// <summary>Set when another terminal holds the document's lease.</summary>
        public bool IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }

        /// <summary>Builds the document with its lines; lines not numbered yet get the next free numbers.</summary>
        public Document GetEntity()
        {
            // Line entities are built first so their numbers can be scanned before any are
            // changed.
            var lines = DocumentLines.Select(l => l.GetEntity()).ToList();
            // The next free number is one past the highest, with negatives counted as 0. Example:
            // numbers 3, 0, 5, 0 give 6, and the two unnumbered lines become 6 and 7 in collection
            // order; with every line at 0 they become 1, 2 and so on.
            var nextLineNumber = lines.Count == 0 ? 1 : Math.Max(lines.Max(l => l.LineNumber), 0) + 1;
            foreach (var line in lines)
            {
                // Every line is stamped with this document's id, which is null when the model has
                // no id.
                line.DocumentId = _id;
                // Only lines at 0 or below are numbered; positive numbers are kept even when
                // duplicated or with gaps.
                if (line.LineNumber <= 0)
                {
                    line.LineNumber = nextLineNumber++;
                }
            }

            // Each id field goes out with its matching object; the customer is rebuilt through
            // CustomerModel.GetEntity.
            return new Document
            {
                Id = _id,
                Code = _code,
                Barcode = _barcode,
                Number = _number,
                Date = _date,
                DocDate = _docDate,
                TargetDate = _targetDate,
                DateCreated = _dateCreated,
                ShipmentDate = _shipmentDate,
                DocumentTypeId = _documentTypeId,
                DocumentType = _documentType,
                DocumentTypeCode = _documentTypeCode,
                DocumentStatusId = _documentStatusId,
                DocumentStatus = _documentStatus,
                SeriesId = _seriesId,
                Series = _series,
                CustomerId = _customerId,
                Customer = _customer?.GetEntity(),
                CustomerDocumentReference = _customerDocumentReference,
                DeliveryCustomerAddress = _deliveryCustomerAddress,
                SupplierId = _supplierId,
                Supplier = _supplier,
                SupplierDocumentReference = _supplierDocumentReference,
                OriginLocationId = _originLocationId,
                OriginLocation = _originLocation,
                DestinationLocationId = _destinationLocationId,
                DestinationLocation = _destinationLocation,
                OriginDocumentId = _originDocumentId,
                OriginDocument = _originDocument,
                CarrierId = _carrierId,
                Carrier = _carrier,
                DriverId = _driverId,
                Driver = _driver,
                VehicleId = _vehicleId,
                Vehicle = _vehicle,
                TerminalId = _terminalId,
                DocumentLines = lines,
            };
        }

        /// <summary>
        /// Copies the entity into the fields without raising events; the Document setter raises one
        /// notice afterwards. Ids prefer the explicit id and fall back to the loaded object's id.
        /// </summary>
        private void Load(Document document)
        {
            _id = document.Id;
            _code = document.Code;
            _barcode = document.Barcode;
            _number = document.Number;
            _date = document.Date;
            _docDate = document.DocDate;
            _targetDate = document.TargetDate;
            _dateCreated = document.DateCreated;
            _shipmentDate = document.ShipmentDate;
            _documentType = document.DocumentType;
            _documentTypeId = document.DocumentTypeId ?? document.DocumentType?.Id;
            _documentTypeCode = document.DocumentTypeCode ?? document.DocumentType?.Code;
            _documentStatus = document.DocumentStatus;
            _documentStatusId = document.DocumentStatusId ?? document.DocumentStatus?.Id;
            _series = document.Series;
            _seriesId = document.SeriesId ?? document.Series?.Id;
            // The customer is wrapped in a new CustomerModel, which takes its own copy of the
            // address list.
            _customer = document.Customer is null ? null : new CustomerModel(document.Customer);
            _customerId = document.CustomerId ?? document.Customer?.Id;
            _customerDocumentReference = document.CustomerDocumentReference;
            _deliveryCustomerAddress = document.DeliveryCustomerAddress;
            _supplier = document.Supplier;
            _supplierId = document.SupplierId ?? document.Supplier?.Id;
            _supplierDocumentReference = document.SupplierDocumentReference;
            _originLocation = document.OriginLocation;
            _originLocationId = document.OriginLocationId ?? document.OriginLocation?.Id;
            _destinationLocation = document.DestinationLocation;
            _destinationLocationId = document.DestinationLocationId ?? document.DestinationLocation?.Id;
            _originDocumentId = document.OriginDocumentId ?? document.OriginDocument?.Id;
            _originDocument = document.OriginDocument;
            _carrier = document.Carrier;
            _carrierId = document.CarrierId ?? document.Carrier?.Id;
            _driver = document.Driver;
            _driverId = document.DriverId ?? document.Driver?.Id;
            _vehicle = document.Vehicle;
            _vehicleId = document.VehicleId ?? document.Vehicle?.Id;
            // The terminal id has no object to fall back on, so it is copied as is.
            _terminalId = document.TerminalId;
            // A null line list becomes an empty collection; each line entity is wrapped in its own
            // DocumentLineModel.
            DocumentLines = new ObservableCollection<DocumentLineModel>((document.DocumentLines ?? []).Select(l => new DocumentLineModel(l)));
        }
    }
}
