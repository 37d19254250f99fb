// Stand-in for the scan terminal's API server: offline shipments.
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Events;
using Shared.Util;

namespace ApiServer
{
    public partial class ApiHub
    {
        public Task<List<OfflineShipment>> OfflineShipment_GetAllAsync(string? search, OfflineShipmentFilter? filter, string[]? include)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(FilterShipments(filter)
                .Where(s => Matches(search, s.Code, s.Barcode, s.CustomerDocumentReference, _store.Get<Customer>(s.CustomerId)?.Name))
                .OrderByDescending(s => s.InsertDate), include)));
        }

        public Task<int> OfflineShipment_GetCountAsync(OfflineShipmentFilter? filter) => Task.FromResult(Locked(() => FilterShipments(filter).Count()));

        public Task<OfflineShipment?> OfflineShipment_FindByBarcodeAsync(string barcode, string[]? includes)
        {
            string code = barcode?.Trim() ?? string.Empty;
            return Task.FromResult(Locked(() => _store.Set<OfflineShipment>()
                .FirstOrDefault(s => string.Equals(s.Barcode, code, StringComparison.OrdinalIgnoreCase) || string.Equals(s.Code, code, StringComparison.OrdinalIgnoreCase))
                is { } shipment ? _store.Copy(shipment, includes) : null));
        }

        public Task<OfflineShipment?> OfflineShipment_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<OfflineShipment>(id) is { } shipment ? _store.Copy(shipment, includes) : null));
        }

        /// <summary>
        /// Inserts or updates the shipment; a new one gets its series (the caller's terminal's when missing), the next
        /// sequence number of the series, code ("OE A/3"), barcode ("OEA000003") and insert date. Lines get ids and numbers.
        /// </summary>
        public async Task<Guid> OfflineShipment_SaveAsync(OfflineShipment offlineShipment)
        {
            (Guid id, bool created) = Locked(() =>
            {
                OfflineShipment shipment = EntityGraph.Clone(offlineShipment);
                EntityGraph.Flatten(shipment);
                OfflineShipment? existing = _store.Get<OfflineShipment>(shipment.Id);
                shipment.Id ??= Guid.NewGuid();
                shipment.SeriesId ??= existing?.SeriesId ?? _store.Get<Terminal>(TerminalId)?.SeriesId ?? _store.Set<Series>().FirstOrDefault()?.Id;
                shipment.SeriesCode ??= existing?.SeriesCode ?? _store.Get<Series>(shipment.SeriesId)?.Code;
                if (shipment.SequenceNumber <= 0)
                {
                    shipment.SequenceNumber = existing?.SequenceNumber > 0 ? existing.SequenceNumber
                        : _store.Set<OfflineShipment>().Where(s => s.SeriesCode == shipment.SeriesCode).Select(s => s.SequenceNumber).DefaultIfEmpty(0).Max() + 1;
                }

                shipment.Code = !string.IsNullOrWhiteSpace(shipment.Code) ? shipment.Code : existing?.Code ?? $"OE {shipment.SeriesCode}/{shipment.SequenceNumber}";
                shipment.Barcode = !string.IsNullOrWhiteSpace(shipment.Barcode) ? shipment.Barcode : existing?.Barcode ?? $"OE{shipment.SeriesCode}{shipment.SequenceNumber:D6}";
                shipment.InsertDate = shipment.InsertDate != default ? shipment.InsertDate : existing?.InsertDate ?? DateTime.Now;
                shipment.Date = shipment.Date != default ? shipment.Date : existing?.Date ?? DateTime.Today;
                short nextLineNumber = (short)(shipment.OfflineShipmentLines.Select(l => (int)l.LineNumber).DefaultIfEmpty(0).Max() + 1);
                foreach (OfflineShipmentLine line in shipment.OfflineShipmentLines)
                {
                    line.Id ??= Guid.NewGuid();
                    line.OfflineShipmentId = shipment.Id;
                    line.LineNumber = line.LineNumber > 0 ? line.LineNumber : nextLineNumber++;
                    foreach (OfflineShipmentLineAllocation allocation in line.OfflineShipmentLineAllocations)
                    {
                        allocation.Id ??= Guid.NewGuid();
                        allocation.OfflineShipmentLineId = line.Id;
                        allocation.ProductId ??= line.ProductId;
                    }
                }

                _store.Put(shipment);
                return (shipment.Id.Value, existing is null);
            });

            await SendEventAsync(Clients.All, new EntityChangedEvent<OfflineShipment, Guid> { SyncId = SyncId, Id = id, EventType = created ? DbEventType.Created : DbEventType.Updated });
            if (!created)
            {
                OfflineShipment entity = Locked(() => _store.Copy(_store.Get<OfflineShipment>(id)!, OfflineShipmentUtil.PdaListIncludes));
                await SendEventAsync(Clients.All, new EntityUpdatedEvent<OfflineShipment, Guid> { SyncId = SyncId, Entity = entity });
            }

            return id;
        }

        private IEnumerable<OfflineShipment> FilterShipments(OfflineShipmentFilter? filter)
        {
            return _store.Set<OfflineShipment>().Where(s => filter?.OfflineShipmentStatusCodes is not { Count: > 0 } || filter.OfflineShipmentStatusCodes.Contains(s.OfflineShipmentStatusCode));
        }
    }
}
