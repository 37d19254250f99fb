/*
 * Wraps an OfflineShipment entity and its lines as an observable model for the shipment screen. It
 * can only be built from an entity. Identity, numbering and date fields are readonly and passed
 * back unchanged, while customer, origin location and carrier keep their ids in step through their
 * setters. GetEntity first builds the line entities, stamps them with the shipment id and numbers
 * any unnumbered lines, then builds the header around them.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;
using Shared.Common.Enums;

namespace Shared.Common.Models
{
    public class OfflineShipmentModel : ObservableObject
    {
        /// <summary>
        /// These fields are set only from the entity and are returned by GetEntity exactly as they
        /// were read.
        /// </summary>
        private readonly Guid? _id;
        private readonly string? _code;
        private readonly string? _barcode;
        private readonly DateTime _insertDate;
        private readonly DateTime _date;
        private readonly DateTime? _shipmentDate;
        private readonly Guid? _seriesId;
        private readonly string? _seriesCode;
        private readonly int _sequenceNumber;
        private readonly Guid? _originDocumentId;
        private readonly Document? _originDocument;
        private OfflineShipmentStatusCode _offlineShipmentStatusCode;
        private CustomerModel? _customer;
        private Guid? _customerId;
        private string? _customerDocumentReference;
        private Location? _originLocation;
        private Guid? _originLocationId;
        private Carrier? _carrier;
        private Guid? _carrierId;
        /// <summary>
        /// Not read from the entity and not written by GetEntity, so the locked state lives only in
        /// this model instance.
        /// </summary>
        private bool _isLocked;

        public OfflineShipmentModel(OfflineShipment offlineShipment)
        {
            _id = offlineShipment.Id;
            _code = offlineShipment.Code;
            _barcode = offlineShipment.Barcode;
            _insertDate = offlineShipment.InsertDate;
            _date = offlineShipment.Date;
            _shipmentDate = offlineShipment.ShipmentDate;
            _seriesId = offlineShipment.SeriesId;
            _seriesCode = offlineShipment.SeriesCode;
            _sequenceNumber = offlineShipment.SequenceNumber;
            // The id falls back to the navigation object's Id, so it is filled even when only
            // OriginDocument was loaded.
            _originDocumentId = offlineShipment.OriginDocumentId ?? offlineShipment.OriginDocument?.Id;
            _originDocument = offlineShipment.OriginDocument;
            _offlineShipmentStatusCode = offlineShipment.OfflineShipmentStatusCode;
            _customer = offlineShipment.Customer is null ? null : new CustomerModel(offlineShipment.Customer);
            _customerId = offlineShipment.CustomerId ?? offlineShipment.Customer?.Id;
            _customerDocumentReference = offlineShipment.CustomerDocumentReference;
            _originLocation = offlineShipment.OriginLocation;
            _originLocationId = offlineShipment.OriginLocationId ?? offlineShipment.OriginLocation?.Id;
            _carrier = offlineShipment.Carrier;
            _carrierId = offlineShipment.CarrierId ?? offlineShipment.Carrier?.Id;
            // Each line is wrapped, and that in turn wraps its allocations. A null line list
            // becomes an empty collection.
            OfflineShipmentLines = new ObservableCollection<OfflineShipmentLineModel>(
                (offlineShipment.OfflineShipmentLines ?? []).Select(l => new OfflineShipmentLineModel(l)));
        }

        public Guid? Id => _id;

        /// <summary>True until the shipment has been saved.</summary>
        public bool IsNew => _id is null;

        public string? Code => _code;

        /// <summary>The shipment's number (its code); null until it has been saved.</summary>
        public string? OfflineShipmentNumber => string.IsNullOrWhiteSpace(_code) ? null : _code;

        public string? SeriesCode => _seriesCode;

        public int SequenceNumber => _sequenceNumber;

        public OfflineShipmentStatusCode OfflineShipmentStatusCode
        {
            get => _offlineShipmentStatusCode;
            set
            {
                if (SetProperty(ref _offlineShipmentStatusCode, value))
                {
                    // Status is derived from the status code and has no setter, so its change is
                    // announced here.
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        /// <summary>The status shown to the user (its code name).</summary>
        public string Status => _offlineShipmentStatusCode.ToString();

        public CustomerModel? Customer
        {
            get => _customer;
            set
            {
                if (SetProperty(ref _customer, value))
                {
                    // The customer id follows the CustomerModel's Id, and becomes null when the
                    // customer is cleared.
                    _customerId = value?.Id;
                }
            }
        }

        public string? CustomerDocumentReference
        {
            get => _customerDocumentReference;
            set => SetProperty(ref _customerDocumentReference, value);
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

        /// <summary>
        /// The collection itself never changes, but its lines can be added or removed. GetEntity
        /// reads whatever it holds at the time of the call.
        /// </summary>
        public ObservableCollection<OfflineShipmentLineModel> OfflineShipmentLines { get; }

        /// <summary>Set when the shipment is opened locked (read only).</summary>
        public bool IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }

        /// <summary>Builds the shipment with its lines; lines not numbered yet get the next free numbers.</summary>
        public OfflineShipment GetEntity()
        {
            // Numbers are assigned on these new entities, not on the line models, whose line
            // number is readonly. Every call therefore numbers unnumbered lines afresh.
            var lines = OfflineShipmentLines.Select(l => l.GetEntity()).ToList();
            // The count check is needed because Max on an empty list throws. Example: lines
            // numbered 1, 3 and 0 give a maximum of 3, so the next number is 4. If every line is 0
            // or negative, the clamp to 0 makes the first number 1.
            var nextLineNumber = lines.Count == 0 ? 1 : Math.Max(lines.Max(l => (int)l.LineNumber), 0) + 1;
            foreach (var line in lines)
            {
                // Every line gets this shipment's id, which is null while the shipment is unsaved.
                line.OfflineShipmentId = _id;
                if (line.LineNumber <= 0)
                {
                    // Only lines without a positive number are renumbered, in list order; lines
                    // that already have a number keep it.
                    line.LineNumber = (short)nextLineNumber++;
                }
            }

            return new OfflineShipment
            {
                Id = _id,
                Code = _code,
                Barcode = _barcode,
                InsertDate = _insertDate,
                Date = _date,
                ShipmentDate = _shipmentDate,
                OfflineShipmentStatusCode = _offlineShipmentStatusCode,
                SeriesId = _seriesId,
                SeriesCode = _seriesCode,
                SequenceNumber = _sequenceNumber,
                CustomerId = _customerId,
                Customer = _customer?.GetEntity(),
                CustomerDocumentReference = _customerDocumentReference,
                OriginLocationId = _originLocationId,
                OriginLocation = _originLocation,
                CarrierId = _carrierId,
                Carrier = _carrier,
                OriginDocumentId = _originDocumentId,
                OriginDocument = _originDocument,
                OfflineShipmentLines = lines,
            };
        }
    }
}
