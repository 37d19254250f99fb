// Stand-in for the scan terminal's API server: stock, locations, lots, handling units and production runs.
using Microsoft.AspNetCore.SignalR;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;
using Shared.Events;
using Shared.Util;

namespace ApiServer
{
    public partial class ApiHub
    {
        internal static readonly string[] HandlingUnitDefaults = ["HandlingUnitType", "PackSpec"];
        internal static readonly string[] LotDefaults = ["LotType", "Series", "EggProductionSystem"];

        public Task<List<StockLevel>> Inventory_GetStockLevelsAsync(InventoryFilter filter, bool byHandlingUnit, bool onlyPositive)
        {
            return Task.FromResult(Locked(() => _store.GetStockLevels(filter, byHandlingUnit, onlyPositive)));
        }

        public Task<Dictionary<Guid, decimal>> Inventory_GetCurrentStockForProductsAsync(InventoryFilter filter)
        {
            return Task.FromResult(Locked(() => _store.GetStockByProduct(filter)));
        }

        public Task<List<StockMovement>> Inventory_GetStockHistoryAsync(InventoryFilter filter)
        {
            return Task.FromResult(Locked(() => _store.GetStockHistory(filter)));
        }

        public Task<List<Location>> Location_GetAllAsync(string? search, LocationFilter? filter, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<Location>()
                .Where(l => (filter?.HasStock is null || l.HasStock == filter.HasStock)
                    && (filter?.ParentId is null || l.ParentId == filter.ParentId)
                    && (filter?.IsRoot is null || (l.ParentId is null) == filter.IsRoot)
                    && (filter?.IsActive is null || l.IsActive == filter.IsActive)
                    && (filter?.ExcludedIds is null || !filter.ExcludedIds.Contains(l.Id!.Value))
                    && Matches(search, l.Code, l.Name))
                .OrderBy(l => l.Code, StringComparer.Ordinal), includes)));
        }

        /// <summary>Lots always come with their type, series and egg production system.</summary>
        public Task<List<Lot>> Lot_GetAllAsync(string? search, LotFilter? filter)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<Lot>()
                .Where(l => (filter?.ProductId is null || l.ProductId == filter.ProductId)
                    && (string.IsNullOrWhiteSpace(filter?.Code) || string.Equals(l.Code, filter.Code.Trim(), StringComparison.OrdinalIgnoreCase))
                    && Matches(search, l.Code, l.SupplierLotCode))
                .OrderBy(l => l.Code, StringComparer.Ordinal), LotDefaults)));
        }

        public Task<Lot?> Lot_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<Lot>(id) is { } lot ? _store.Copy(lot, [.. LotDefaults, .. includes ?? []]) : null));
        }

        /// <summary>Inserts or updates the lot; a new lot without a code gets "L" + the next lot number (6 digits).</summary>
        public Task<Guid> Lot_SaveAsync(Lot lot)
        {
            return Task.FromResult(Locked(() => StoreLot(lot)));
        }

        private Guid StoreLot(Lot lot)
        {
            Lot stored = EntityGraph.Clone(lot);
            EntityGraph.Flatten(stored);
            stored.Id ??= Guid.NewGuid();
            if (string.IsNullOrWhiteSpace(stored.Code))
            {
                stored.Code = _store.Get<Lot>(stored.Id)?.Code ?? $"L{_store.Next("lot"):D6}";
            }

            _store.Put(stored);
            return stored.Id.Value;
        }

        public Task<List<HandlingUnit>> HandlingUnit_GetByIdsAsync(List<Guid?> ids)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<HandlingUnit>().Where(h => ids.Contains(h.Id)), HandlingUnitDefaults)));
        }

        /// <summary>By label (SSCC or LPN); an SSCC may come with its "00" application identifier.</summary>
        public Task<HandlingUnit?> HandlingUnit_FindByLabelCodeAsync(string labelCode)
        {
            string code = (labelCode ?? string.Empty).Trim().Replace("(00)", string.Empty);
            if (code.Length == Gs1Util.SsccLength + 2 && code.StartsWith("00", StringComparison.Ordinal) && code.All(char.IsAsciiDigit))
            {
                code = code[2..];
            }

            return Task.FromResult(Locked(() => _store.Set<HandlingUnit>().FirstOrDefault(h => string.Equals(h.HandlingUnitIdentifier, code, StringComparison.OrdinalIgnoreCase))
                is { } handlingUnit ? _store.Copy(handlingUnit, HandlingUnitDefaults) : null));
        }

        public Task<Guid> HandlingUnit_SaveAsync(HandlingUnit handlingUnit)
        {
            return Task.FromResult(Locked(() =>
            {
                HandlingUnit stored = EntityGraph.Clone(handlingUnit);
                EntityGraph.Flatten(stored);
                stored.Id ??= Guid.NewGuid();
                stored.CreatedAt = stored.CreatedAt != default ? stored.CreatedAt : _store.Get<HandlingUnit>(stored.Id)?.CreatedAt ?? DateTime.UtcNow;
                _store.Put(stored);
                return stored.Id.Value;
            }));
        }

        /// <summary>Runs whose status is not "finished".</summary>
        public Task<List<ProductionRun>> ProductionRun_GetUnfinishedAsync(string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<ProductionRun>()
                .Where(r => _store.Get<ProductionRunStatus>(r.ProductionRunStatusId)?.Code != "finished")
                .OrderBy(r => r.Number), includes)));
        }

        public Task<ProductionRun?> ProductionRun_FindByIdAsync(Guid id, string[]? includes)
        {
            return Task.FromResult(Locked(() => _store.Get<ProductionRun>(id) is { } run ? _store.Copy(run, includes) : null));
        }

        /// <summary>Moves the stock into the run's egg grader packing-centre location.</summary>
        public async Task ProductionRun_AddReplenishmentAsync(Guid productionRunId, StockLevelReference stockLevel, decimal quantity)
        {
            Locked(() =>
            {
                Guid packingCenter = _store.Get<EggGrader>(RunOf(productionRunId).EggGraderId)?.PackingCenterLocationId
                    ?? throw new HubException("A classificadora da produção não tem local de centro de embalagem");
                _store.MoveStock(stockLevel, quantity, packingCenter, productionRunId);
                return true;
            });
            await SendEventAsync(Clients.All, new EntityChangedEvent<ProductionRun, Guid> { SyncId = SyncId, Id = productionRunId, EventType = DbEventType.Updated });
        }

        /// <summary>Moves the stock (normally at the packing centre) back to <paramref name="locationId"/>.</summary>
        public async Task ProductionRun_ReturnReplenishmentAsync(Guid productionRunId, StockLevelReference stockLevel, decimal quantity, Guid locationId)
        {
            Locked(() =>
            {
                RunOf(productionRunId);
                _store.MoveStock(stockLevel, quantity, locationId, productionRunId);
                return true;
            });
            await SendEventAsync(Clients.All, new EntityChangedEvent<ProductionRun, Guid> { SyncId = SyncId, Id = productionRunId, EventType = DbEventType.Updated });
        }

        private ProductionRun RunOf(Guid productionRunId) => _store.Get<ProductionRun>(productionRunId) ?? throw new HubException("Produção não encontrada");
    }
}
