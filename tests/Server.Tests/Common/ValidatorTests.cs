/*
 * Runs the shared validators directly on hand-built entities and checks which properties fail. It
 * covers header rules per operation type, lot and quantity rules on allocations, the egg producer
 * code format, lot date requirements and offline shipment fields. Header builds a document with a
 * type, a series and open status but no locations, customer or supplier, so each test adds only
 * what its rule needs.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Validators;
using Shared.Common.ValueObjects;

namespace Server.Tests.Common
{
    public class ValidatorTests
    {
        private static Document Header(OperationType operationType) => new()
        {
            DocumentType = new DocumentType { Code = "X", OperationType = operationType },
            Series = new Series { Code = "A" },
            DocumentStatus = new DocumentStatus { Code = DocumentStatus.Open },
        };

        [Fact]
        public void Outgoing_header_needs_origin_and_customer()
        {
            // An outgoing document must name the location goods leave from and the customer who
            // receives them.
            var result = new DocumentValidator().ValidateHeader(Header(OperationType.Outgoing));

            Assert.False(result.IsValid);
            Assert.Contains(result.Errors, e => e.PropertyName == nameof(Document.OriginLocation));
            Assert.Contains(result.Errors, e => e.PropertyName == nameof(Document.Customer));
        }

        [Fact]
        public void Internal_header_needs_two_different_locations()
        {
            var location = new Location { Id = Guid.NewGuid() };
            var document = Header(OperationType.Internal);
            document.OriginLocation = location;
            // The same Location instance sits on both sides: the check fails here and passes once
            // the destination has another Id, with no customer needed for an internal move.
            document.DestinationLocation = location;

            Assert.False(new DocumentValidator().ValidateHeader(document).IsValid);

            document.DestinationLocation = new Location { Id = Guid.NewGuid() };
            Assert.True(new DocumentValidator().ValidateHeader(document).IsValid);
        }

        [Fact]
        public void Allocation_needs_quantity_and_a_lot_when_lot_tracked()
        {
            // The product counts as lot tracked because its StockTrackingType code is "lot".
            var product = new Product { Id = Guid.NewGuid(), StockTrackingType = new StockTrackingType { Code = "lot" } };
            var allocation = new DocumentLineAllocation { Product = product, UOM = new UOM { Id = Guid.NewGuid() }, Quantity = 1 };

            Assert.False(new DocumentLineAllocationValidator().Validate(allocation).IsValid);
            allocation.Lot = new Lot { Code = "L1" };
            Assert.True(new DocumentLineAllocationValidator().Validate(allocation).IsValid);
            // A positive quantity is required even when a lot is present.
            allocation.Quantity = 0;
            Assert.False(new DocumentLineAllocationValidator().Validate(allocation).IsValid);
        }

        /// <summary>
        /// Spaces and a hyphen are tolerated. A different leading digit, an empty code, or a
        /// leading digit that disagrees with the production system's code all fail.
        /// </summary>
        [Theory]
        [InlineData("1PT1234", null, true)]
        [InlineData("1 PT-1234", null, true)]
        [InlineData("5PT1234", null, false)]
        [InlineData("", null, false)]
        [InlineData("1PT1234", "2", false)]
        public void Egg_producer_code_follows_system_country_establishment(string code, string? systemCode, bool valid)
        {
            var system = systemCode is null ? null : new EggProductionSystem { Code = systemCode, Name = "Solo" };

            Assert.Equal(valid, new EggProducerCodeValidator().Validate(code, system).IsValid);
        }

        [Fact]
        public void Lot_requires_the_fields_marked_required_and_ordered_dates()
        {
            var lot = new Lot { BestBeforeDateRequirement = PropertyRequirement.Required };
            Assert.False(new LotValidator().Validate(lot).IsValid);

            // Best-before is 20 days out but laying is 30 days out, which puts laying after
            // best-before, so validation fails.
            lot.BestBeforeDate = DateTime.Today.AddDays(20);
            lot.LayDate = DateTime.Today.AddDays(30);
            Assert.False(new LotValidator().Validate(lot).IsValid);

            lot.LayDate = DateTime.Today;
            Assert.True(new LotValidator().Validate(lot).IsValid);
        }

        [Fact]
        public void Offline_shipment_needs_customer_and_origin()
        {
            // An empty shipment reports both missing fields at once, not only the first.
            var result = new OfflineShipmentValidator().Validate(new OfflineShipment());

            Assert.Contains(result.Errors, e => e.PropertyName == nameof(OfflineShipment.Customer));
            Assert.Contains(result.Errors, e => e.PropertyName == nameof(OfflineShipment.OriginLocation));
        }
    }
}
