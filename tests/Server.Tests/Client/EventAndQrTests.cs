/*
 * Tests two client pieces that need no server. The event store delivers a JSON payload, published
 * under a type key, to the handlers registered for exactly that event type. The QR code series
 * collects numbered parts in any order and gives back documents once every part is present. Events
 * go in as serialized text, so each test builds the key and the payload the same way the hub side
 * does.
 */
using System.Text;
using System.Text.Json;
using Shared.Client.Network;
using Shared.Common.Entities;
using Shared.Events;
using Shared.Events.Services;
using Shared.QR;
using Shared.Services;

namespace Server.Tests.Client
{
    public class EventAndQrTests
    {
        [Fact]
        public void Published_event_reaches_the_handlers_of_its_type_only()
        {
            var store = new EntityEventStore();
            var changed = new List<Guid?>();
            var updated = 0;
            // This throwing handler is registered first, so the test passes only if Publish lets
            // no exception out and still reaches the next handler.
            store.RegisterHandler<EntityChangedEvent<Document, Guid>>(_ => throw new InvalidOperationException());
            store.RegisterHandler<EntityChangedEvent<Document, Guid>>(e => changed.Add(e.Id));
            store.RegisterHandler<EntityUpdatedEvent<Document, Guid>>(_ => updated++);
            var id = Guid.NewGuid();
            var evt = new EntityChangedEvent<Document, Guid> { Id = id, EventType = DbEventType.Updated };

            // Dispatch follows the key of the concrete event type, so the updated-event handler
            // stays silent even though EventType says Updated.
            store.Publish(EventKeys.Of(evt.GetType()), JsonSerializer.Serialize(evt, HubJson.Options));

            Assert.Equal([id], changed);
            Assert.Equal(0, updated);
        }

        [Fact]
        public void Unregistered_handler_is_no_longer_called()
        {
            var store = new EntityEventStore();
            var calls = 0;
            Action<TerminalConnectedEvent> handler = _ => calls++;
            store.RegisterHandler(handler);
            store.UnregisterHandler(handler);

            store.Publish(EventKeys.Of(typeof(TerminalConnectedEvent)), "{}");

            Assert.Equal(0, calls);
        }

        [Fact]
        public void Documents_are_read_from_parts_joined_in_part_order()
        {
            var documents = new List<Document> { new() { Id = Guid.NewGuid(), Code = "GT A/7", DocumentTypeCode = "GT" } };
            var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(documents, new JsonSerializerOptions(JsonSerializerDefaults.Web))));
            // The last part runs from 2*third to the end, so a length that does not divide by
            // three loses nothing: with a length of 100, third is 33 and the parts cover 0–32,
            // 33–65 and 66–99.
            var third = data.Length / 3;
            var series = new QRCodeSeries(MaxPartSizeDefs.Client);

            // Parts arrive in the order 3, 1, 2, so completion and joining must go by part number
            // and not by arrival.
            series.AddPart(new QRCodePart(3, 3, data[(2 * third)..]));
            series.AddPart(new QRCodePart(1, 3, data[..third]));
            Assert.False(series.IsComplete());
            series.AddPart(new QRCodePart(2, 3, data[third..(2 * third)]));

            Assert.True(series.IsComplete());
            var read = new DocumentQRService().DeserializeDocuments(series);
            Assert.Equal("GT A/7", Assert.Single(read).Code);
        }

        [Fact]
        public void A_part_of_another_series_starts_over()
        {
            var series = new QRCodeSeries(MaxPartSizeDefs.Client);
            series.AddPart(new QRCodePart(1, 2, "a"));
            // A part that declares a different total drops the part already collected and starts a
            // new series of three that holds only this part.
            series.AddPart(new QRCodePart(1, 3, "b"));

            Assert.Equal(3, series.TotalParts);
            Assert.False(series.IsComplete());
            // Part 4 lies outside the declared total of 3 and is rejected.
            Assert.Throws<ArgumentException>(() => series.AddPart(new QRCodePart(4, 3, "c")));
        }
    }
}
