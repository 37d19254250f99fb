// Stand-in for the scan terminal's API server: stock, computed from the stock movements.
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace ApiServer
{
    public partial class ApiStore
    {
        private static readonly string[] StockProductIncludes = ["UOM", "StockTrackingType", "ProductType", "EggProductionSystem", "ProductUoms.UOM"];

        /// <summary>Documents whose allocations have been turned into stock movements.</summary>
        private readonly HashSet<Guid> _postedDocuments = [];

        /// <summary>
        /// Turns the document's allocations into stock movements once, when it is (or becomes) in transit or finished;
        /// a canceled document that had moved stock gets the reverse movements.
        /// </summary>
        public void PostDocumentStock(Document document)
        {
            string? status = Get<DocumentStatus>(document.DocumentStatusId)?.Code;
            Guid documentId = document.Id!.Value;
            if (status == DocumentStatus.Canceled && _postedDocuments.Remove(documentId))
            {
                foreach (StockMovement movement in Set<StockMovement>().Where(m => m.DocumentId == documentId).ToList())
                {
                    AddMovement(movement.ProductId!.Value, movement.ProductPackagingId, movement.LotId, movement.HandlingUnitId, movement.LocationId!.Value, -movement.Quantity, documentId, null);
                }

                return;
            }

            if (status is not (DocumentStatus.InTransit or DocumentStatus.Finished) || !_postedDocuments.Add(documentId))
            {
                return;
            }

            string? operation = Get<DocumentType>(document.DocumentTypeId)?.OperationType?.Code;
            bool takes = operation != OperationType.Incoming.Code;
            bool gives = operation != OperationType.Outgoing.Code;
            foreach (DocumentLine line in document.DocumentLines)
            {
                foreach (DocumentLineAllocation allocation in line.DocumentLineAllocations)
                {
                    Guid? productId = allocation.ProductId ?? line.ProductId;
                    decimal quantity = ToBaseQuantity(productId, allocation.UOMId ?? line.UOMId, allocation.Quantity);
                    if (productId is null || quantity == 0)
                    {
                        continue;
                    }

                    Guid? packagingId = allocation.ProductPackagingId;
                    Guid? origin = allocation.OriginLocationId ?? document.OriginLocationId;
                    Guid? destination = allocation.DestinationLocationId ?? document.DestinationLocationId;
                    if (takes && origin is not null)
                    {
                        packagingId ??= PackagingHeldAt(productId.Value, allocation.LotId, allocation.OriginHandlingUnitId, origin.Value);
                        AddMovement(productId.Value, packagingId, allocation.LotId, allocation.OriginHandlingUnitId, origin.Value, -quantity, documentId, null);
                    }

                    if (gives && destination is not null)
                    {
                        AddMovement(productId.Value, packagingId, allocation.LotId, allocation.DestinationHandlingUnitId, destination.Value, quantity, documentId, null);
                    }
                }
            }
        }

        /// <summary>Moves stock of one stock level to another location (two movements), for production replenishments.</summary>
        public void MoveStock(StockLevelReference stock, decimal quantity, Guid toLocationId, Guid productionRunId)
        {
            AddMovement(stock.ProductId, stock.ProductPackagingId, stock.LotId, stock.HandlingUnitId, stock.LocationId, -quantity, null, productionRunId);
            AddMovement(stock.ProductId, stock.ProductPackagingId, stock.LotId, stock.HandlingUnitId, toLocationId, quantity, null, productionRunId);
        }

        /// <summary>
        /// Stock grouped by product, packaging, lot, location and (when asked) handling unit. Available is the quantity
        /// less what draft/open documents have allocated from it.
        /// </summary>
        public List<StockLevel> GetStockLevels(InventoryFilter? filter, bool byHandlingUnit, bool onlyPositive)
        {
            var levels = new List<StockLevel>();
            var groups = Movements(filter).GroupBy(m => (m.ProductId, m.ProductPackagingId, m.LotId, m.LocationId, HandlingUnitId: byHandlingUnit ? m.HandlingUnitId : null));
            foreach (var group in groups)
            {
                decimal quantity = group.Sum(m => m.Quantity);
                Product? product = Get<Product>(group.Key.ProductId);
                Location? location = Get<Location>(group.Key.LocationId);
                if ((onlyPositive && quantity <= 0) || product is null || location is null)
                {
                    continue;
                }

                Product productCopy = Copy(product, StockProductIncludes);
                ProductPackaging? packaging = productCopy.ProductPackagings.FirstOrDefault(p => p.Id == group.Key.ProductPackagingId);
                HandlingUnit? handlingUnit = Get<HandlingUnit>(group.Key.HandlingUnitId);
                Lot? lot = Get<Lot>(group.Key.LotId);
                levels.Add(new StockLevel
                {
                    Product = productCopy,
                    ProductPackaging = packaging,
                    Lot = lot is null ? null : Copy(lot, ApiHub.LotDefaults),
                    HandlingUnit = handlingUnit is null ? null : Copy(handlingUnit, ApiHub.HandlingUnitDefaults),
                    Location = Copy(location, ["Parent"]),
                    UOM = productCopy.UOM,
                    Quantity = quantity,
                    Available = quantity,
                    ProductPackagingLabel = packaging?.Name ?? "Each",
                });
            }

            foreach (Document document in Set<Document>().Where(d => d.DocumentStatusId == DocumentStatus.DraftId || d.DocumentStatusId == DocumentStatus.OpenId))
            {
                if (Get<DocumentType>(document.DocumentTypeId)?.OperationType?.Code == OperationType.Incoming.Code)
                {
                    continue;
                }

                foreach (DocumentLine line in document.DocumentLines)
                {
                    foreach (DocumentLineAllocation allocation in line.DocumentLineAllocations)
                    {
                        Guid? productId = allocation.ProductId ?? line.ProductId;
                        Guid? origin = allocation.OriginLocationId ?? document.OriginLocationId;
                        StockLevel? level = levels.FirstOrDefault(l => l.Product.Id == productId && l.Location.Id == origin && l.Lot?.Id == allocation.LotId
                            && (!byHandlingUnit || l.HandlingUnit?.Id == allocation.OriginHandlingUnitId)
                            && (allocation.ProductPackagingId is null || l.ProductPackaging?.Id == allocation.ProductPackagingId));
                        if (level is not null)
                        {
                            level.Available -= ToBaseQuantity(productId, allocation.UOMId ?? line.UOMId, allocation.Quantity);
                        }
                    }
                }
            }

            return levels
                .OrderBy(l => l.Product.Code, StringComparer.Ordinal)
                .ThenBy(l => l.Location.Code, StringComparer.Ordinal)
                .ThenBy(l => l.Lot?.Code, StringComparer.Ordinal)
                .ThenBy(l => l.HandlingUnit?.HandlingUnitIdentifier, StringComparer.Ordinal)
                .ToList();
        }

        public Dictionary<Guid, decimal> GetStockByProduct(InventoryFilter? filter)
        {
            return Movements(filter).GroupBy(m => m.ProductId!.Value).ToDictionary(g => g.Key, g => g.Sum(m => m.Quantity));
        }

        /// <summary>The matching movements, oldest first (movements of the same moment in the order they were made).</summary>
        public List<StockMovement> GetStockHistory(InventoryFilter? filter)
        {
            return Movements(filter).OrderBy(m => m.Date).Select(m => Copy(m, ["Location"])).ToList();
        }

        /// <summary>True when the product has positive stock somewhere.</summary>
        public bool HasStock(Guid productId)
        {
            return Set<StockMovement>().Where(m => m.ProductId == productId)
                .GroupBy(m => (m.LocationId, m.LotId, m.HandlingUnitId, m.ProductPackagingId))
                .Any(g => g.Sum(m => m.Quantity) > 0);
        }

        /// <summary>A quantity in one of the product's units, in the product's base unit.</summary>
        public decimal ToBaseQuantity(Guid? productId, Guid? uomId, decimal quantity)
        {
            Product? product = Get<Product>(productId);
            if (product is null || uomId is null || uomId == product.UOMId)
            {
                return quantity;
            }

            decimal factor = product.ProductUoms.FirstOrDefault(u => u.UOMId == uomId)?.ToBaseFactor ?? 1;
            return quantity * (factor > 0 ? factor : 1);
        }

        private IEnumerable<StockMovement> Movements(InventoryFilter? filter)
        {
            return Set<StockMovement>().Where(m => m.ProductId is not null && m.LocationId is not null
                && (filter?.LocationIds is not { Count: > 0 } || filter.LocationIds.Contains(m.LocationId.Value))
                && (filter?.ProductIds is not { Count: > 0 } || filter.ProductIds.Contains(m.ProductId.Value))
                && (filter?.LotId is null || m.LotId == filter.LotId)
                && (filter?.HandlingUnitId is null || m.HandlingUnitId == filter.HandlingUnitId));
        }

        /// <summary>The packaging of the largest stock of this product, lot and handling unit at the location.</summary>
        private Guid? PackagingHeldAt(Guid productId, Guid? lotId, Guid? handlingUnitId, Guid locationId)
        {
            return Set<StockMovement>()
                .Where(m => m.ProductId == productId && m.LotId == lotId && m.HandlingUnitId == handlingUnitId && m.LocationId == locationId)
                .GroupBy(m => m.ProductPackagingId)
                .Select(g => (PackagingId: g.Key, Quantity: g.Sum(m => m.Quantity)))
                .Where(g => g.Quantity > 0)
                .OrderByDescending(g => g.Quantity)
                .Select(g => g.PackagingId)
                .FirstOrDefault();
        }

        private void AddMovement(Guid productId, Guid? packagingId, Guid? lotId, Guid? handlingUnitId, Guid locationId, decimal quantity, Guid? documentId, Guid? productionRunId)
        {
            Set<StockMovement>().Add(new StockMovement
            {
                Id = Guid.NewGuid(),
                Date = documentId is not null && Get<Document>(documentId) is { } document && document.Date.Date < DateTime.Today ? document.Date : DateTime.Now,
                ProductId = productId,
                ProductPackagingId = packagingId,
                LotId = lotId,
                HandlingUnitId = handlingUnitId,
                LocationId = locationId,
                Quantity = quantity,
                DocumentId = documentId,
                ProductionRunId = productionRunId,
            });
            _index = null;
        }
    }
}
