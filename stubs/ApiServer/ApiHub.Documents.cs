// Stand-in for the scan terminal's API server: documents, their types and leases.
using Microsoft.AspNetCore.SignalR;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Events;
using Shared.Util;

namespace ApiServer
{
    public partial class ApiHub
    {
        public Task<List<DocumentType>> DocumentType_GetAllAsync(string? search, DocumentTypeFilter? filter)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<DocumentType>()
                .Where(t => (filter?.IsActive is null || t.IsActive == filter.IsActive) && Matches(search, t.Code, t.Name, t.Description)), null)));
        }

        public Task<List<Document>> Document_GetAllAsync(string? search, DocumentFilter? filter, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(FilterDocuments(filter)
                .Where(d => Matches(search, d.Code, d.Barcode, d.CustomerDocumentReference, d.SupplierDocumentReference,
                    _store.Get<Customer>(d.CustomerId)?.Name, _store.Get<Supplier>(d.SupplierId)?.Name))
                .OrderByDescending(d => d.Date).ThenByDescending(d => d.Number), WithDocumentDefaults(includes))));
        }

        public Task<int> Document_GetCountAsync(DocumentFilter? filter) => Task.FromResult(Locked(() => FilterDocuments(filter).Count()));

        public Task<Document?> Document_FindByBarcodeAsync(string barcode, string[]? includes)
        {
            string code = barcode?.Trim() ?? string.Empty;
            return Task.FromResult(Locked(() => _store.Set<Document>()
                .FirstOrDefault(d => string.Equals(d.Barcode, code, StringComparison.OrdinalIgnoreCase) || string.Equals(d.Code, code, StringComparison.OrdinalIgnoreCase))
                is { } document ? _store.Copy(document, WithDocumentDefaults(includes)) : null));
        }

        public Task<Document?> Document_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<Document>(id) is { } document ? _store.Copy(document, WithDocumentDefaults(includes)) : null));
        }

        /// <summary>By line id of the given documents: the quantity other (not canceled) documents' lines deliver against it (OriginDocumentLineId).</summary>
        public Task<Dictionary<Guid, decimal>> Document_GetFulfilledQuantitiesAsync(List<Guid> documentIds)
        {
            return Task.FromResult(Locked(() => FulfilledQuantities(documentIds)));
        }

        public async Task<Guid?> Document_SaveDocumentAsync(Document document)
        {
            (Guid id, bool created) = Locked(() => StoreDocument(document));
            await SendDocumentEventsAsync(id, created);
            return id;
        }

        public async Task Document_SetDocumentStatusAsync(Guid documentId, string documentStatusCode)
        {
            Locked(() =>
            {
                Document document = _store.Get<Document>(documentId) ?? throw new HubException("Documento não encontrado");
                DocumentStatus status = _store.Set<DocumentStatus>().FirstOrDefault(s => string.Equals(s.Code, documentStatusCode, StringComparison.OrdinalIgnoreCase))
                    ?? throw new HubException($"Estado de documento desconhecido: {documentStatusCode}");
                document.DocumentStatusId = status.Id;
                _store.PostDocumentStock(document);
                return true;
            });
            await SendDocumentEventsAsync(documentId, false);
        }

        /// <summary>Stores documents made elsewhere as they are (ids, numbers and codes kept); returns how many were stored.</summary>
        public async Task<int> Document_SyncManyAsync(List<Document> documents)
        {
            var stored = new List<(Guid Id, bool Created)>();
            foreach (Document document in documents ?? [])
            {
                stored.Add(Locked(() => StoreDocument(document)));
            }

            foreach ((Guid id, bool created) in stored)
            {
                await SendDocumentEventsAsync(id, created);
            }

            return stored.Count;
        }

        public Task<List<DocumentLease>> DocumentLease_GetActiveAsync() => Task.FromResult(Locked(() => _store.CopyAll(_store.Set<DocumentLease>().Where(IsActive), null)));

        public Task<DocumentLease?> DocumentLease_FindByDocumentIdAsync(Guid documentId)
        {
            return Task.FromResult(Locked(() => _store.Set<DocumentLease>().FirstOrDefault(l => l.DocumentId == documentId && IsActive(l)) is { } lease ? _store.Copy(lease, null) : null));
        }

        /// <summary>Null when another terminal holds an unexpired lease on the document; the same terminal takes it again.</summary>
        public async Task<DocumentLease?> DocumentLease_AcquireAsync(Guid documentId, Guid terminalId, TimeSpan duration)
        {
            DocumentLease? lease = Locked(() =>
            {
                DocumentLease? current = _store.Set<DocumentLease>().FirstOrDefault(l => l.DocumentId == documentId && IsActive(l));
                if (current is not null && current.TerminalId != terminalId)
                {
                    return null;
                }

                _store.Set<DocumentLease>().RemoveAll(l => l.DocumentId == documentId);
                current = new DocumentLease
                {
                    Id = current?.Id ?? Guid.NewGuid(),
                    DocumentId = documentId,
                    TerminalId = terminalId,
                    TerminalCode = _store.Get<Terminal>(terminalId)?.Code,
                    DocumentCode = _store.Get<Document>(documentId)?.Code,
                    ExpirationDate = DateTime.UtcNow + duration,
                };
                _store.Set<DocumentLease>().Add(current);
                return _store.Copy(current, null);
            });
            if (lease is not null)
            {
                await SendEventAsync(Clients.All, new DocumentLeaseChangedEvent { SyncId = SyncId, DocumentId = documentId, DocumentLease = lease });
            }

            return lease;
        }

        /// <summary>Extends the lease; null when it has expired or is no longer this terminal's.</summary>
        public async Task<DocumentLease?> DocumentLease_RenewAsync(DocumentLease lease, TimeSpan duration)
        {
            DocumentLease? renewed = Locked(() =>
            {
                DocumentLease? current = _store.Set<DocumentLease>().FirstOrDefault(l => l.DocumentId == lease.DocumentId && IsActive(l));
                if (current is null || current.TerminalId != lease.TerminalId)
                {
                    return null;
                }

                current.ExpirationDate = DateTime.UtcNow + duration;
                return _store.Copy(current, null);
            });
            if (renewed is not null)
            {
                await SendEventAsync(Clients.All, new DocumentLeaseChangedEvent { SyncId = SyncId, DocumentId = renewed.DocumentId, DocumentLease = renewed });
            }

            return renewed;
        }

        public async Task DocumentLease_ReleaseAsync(DocumentLease lease)
        {
            int removed = Locked(() => _store.Set<DocumentLease>().RemoveAll(l => l.DocumentId == lease.DocumentId && l.TerminalId == lease.TerminalId));
            if (removed > 0)
            {
                await SendEventAsync(Clients.All, new DocumentLeaseChangedEvent { SyncId = SyncId, DocumentId = lease.DocumentId, DocumentLease = null });
            }
        }

        /// <summary>By line id of the given documents: the quantity other (not canceled) documents' lines deliver against it (OriginDocumentLineId).</summary>
        private Dictionary<Guid, decimal> FulfilledQuantities(List<Guid> documentIds)
        {
            Dictionary<Guid, decimal> fulfilled = _store.Set<Document>().Where(d => documentIds.Contains(d.Id!.Value))
                .SelectMany(d => d.DocumentLines).Where(l => l.Id is not null).ToDictionary(l => l.Id!.Value, _ => 0m);
            foreach (Document document in _store.Set<Document>().Where(d => !documentIds.Contains(d.Id!.Value) && !IsCanceled(d)))
            {
                foreach (DocumentLine line in document.DocumentLines)
                {
                    if (line.OriginDocumentLineId is Guid originLineId && fulfilled.ContainsKey(originLineId))
                    {
                        fulfilled[originLineId] += line.Quantity;
                    }
                }
            }

            return fulfilled;
        }

        private static bool IsActive(DocumentLease lease) => lease.ExpirationDate > DateTime.UtcNow;

        private bool IsCanceled(Document document) => _store.Get<DocumentStatus>(document.DocumentStatusId)?.Code == DocumentStatus.Canceled;

        /// <summary>Lists and look-ups always carry the document's type and status.</summary>
        private static string[] WithDocumentDefaults(string[]? includes) => ["DocumentType", "DocumentStatus", .. includes ?? []];

        private IEnumerable<Document> FilterDocuments(DocumentFilter? filter)
        {
            return _store.Set<Document>().Where(d => filter is null
                || ((filter.DocumentTypeId is null || d.DocumentTypeId == filter.DocumentTypeId)
                    && (filter.DocumentStatusIds is not { Count: > 0 } || filter.DocumentStatusIds.Contains(d.DocumentStatusId ?? Guid.Empty))
                    && (filter.ExcludedDocumentStatusIds is null || !filter.ExcludedDocumentStatusIds.Contains(d.DocumentStatusId ?? Guid.Empty))
                    && (filter.Date is null || (d.Date >= filter.Date.Value && d.Date < filter.Date.Value.AddDays(1)))
                    && (filter.CustomerId is null || d.CustomerId == filter.CustomerId)
                    && (filter.SupplierId is null || d.SupplierId == filter.SupplierId)));
        }

        /// <summary>
        /// Inserts or updates a document (and the lots its allocations carry): missing ids, number (next of its type
        /// and series), code ("GT A/12"), barcode ("GTA000012"), dates, status (open), series and terminal (the
        /// caller's) are filled; stock moves when it is in transit or finished.
        /// </summary>
        private (Guid Id, bool Created) StoreDocument(Document incoming)
        {
            Document document = EntityGraph.Clone(incoming);

            // The allocations' lots travel with the document (e.g. a supplier lot code typed in, the document's series): they are saved too.
            foreach (DocumentLineAllocation allocation in document.DocumentLines.SelectMany(l => l.DocumentLineAllocations).Where(a => a.Lot is not null))
            {
                allocation.LotId = StoreLot(allocation.Lot!);
                allocation.Lot = null;
            }

            EntityGraph.Flatten(document);
            Document? existing = _store.Get<Document>(document.Id);
            DocumentType? type = _store.Get<DocumentType>(document.DocumentTypeId)
                ?? _store.Set<DocumentType>().FirstOrDefault(t => t.Code == document.DocumentTypeCode);
            document.Id ??= Guid.NewGuid();
            document.DocumentTypeId = type?.Id ?? document.DocumentTypeId;
            document.DocumentTypeCode = type?.Code ?? document.DocumentTypeCode;
            document.DocumentStatusId ??= existing?.DocumentStatusId ?? DocumentStatus.OpenId;
            document.TerminalId ??= existing?.TerminalId ?? TerminalId;
            document.SeriesId ??= existing?.SeriesId ?? _store.Get<Terminal>(document.TerminalId)?.SeriesId ?? _store.Set<Series>().FirstOrDefault()?.Id;
            document.Date = document.Date != default ? document.Date : existing?.Date ?? DateTime.Today;
            document.DateCreated = document.DateCreated != default ? document.DateCreated : existing?.DateCreated ?? DateTime.Now;
            if (document.Number <= 0)
            {
                document.Number = existing?.Number > 0 ? existing.Number
                    : _store.Set<Document>().Where(d => d.DocumentTypeId == document.DocumentTypeId && d.SeriesId == document.SeriesId).Select(d => d.Number).DefaultIfEmpty(0).Max() + 1;
            }

            string series = _store.Get<Series>(document.SeriesId)?.Code ?? string.Empty;
            document.Code = !string.IsNullOrWhiteSpace(document.Code) ? document.Code : existing?.Code ?? $"{document.DocumentTypeCode} {series}/{document.Number}";
            document.Barcode = !string.IsNullOrWhiteSpace(document.Barcode) ? document.Barcode : existing?.Barcode ?? $"{document.DocumentTypeCode}{series}{document.Number:D6}";

            // Lines linked to another document are not sent back by the client: they stay.
            if (existing is not null)
            {
                document.DocumentLines.InsertRange(0, existing.DocumentLines.Where(l => l.LinkedDocumentLineId > 0 && document.DocumentLines.All(n => n.Id != l.Id)));
            }

            int nextLineNumber = document.DocumentLines.Select(l => l.LineNumber).DefaultIfEmpty(0).Max() + 1;
            foreach (DocumentLine line in document.DocumentLines)
            {
                line.Id ??= Guid.NewGuid();
                line.DocumentId = document.Id;
                line.LineNumber = line.LineNumber > 0 ? line.LineNumber : nextLineNumber++;
                foreach (DocumentLineAllocation allocation in line.DocumentLineAllocations)
                {
                    allocation.Id ??= Guid.NewGuid();
                    allocation.DocumentLineId = line.Id;
                    allocation.ProductId ??= line.ProductId;
                }
            }

            _store.Put(document);
            _store.PostDocumentStock(document);
            return (document.Id.Value, existing is null);
        }

        private async Task SendDocumentEventsAsync(Guid id, bool created)
        {
            Document? entity = Locked(() => _store.Get<Document>(id) is { } document ? _store.Copy(document, DocumentUtil.PdaListIncludes) : null);
            if (entity is null)
            {
                return;
            }

            DbEventType eventType = created ? DbEventType.Created : DbEventType.Updated;
            await SendEventAsync(Clients.All, new EntityChangedEvent<Document, Guid> { SyncId = SyncId, Id = id, EventType = eventType });
            if (created)
            {
                await SendEventAsync(Clients.All, new EntityCreatedEvent<Document, Guid> { SyncId = SyncId, Entity = entity });
            }
            else
            {
                await SendEventAsync(Clients.All, new EntityUpdatedEvent<Document, Guid> { SyncId = SyncId, Entity = entity });
            }
        }
    }
}
