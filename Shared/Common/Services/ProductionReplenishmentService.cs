using System.Globalization;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Interfaces;

namespace Shared.Common.Services
{
    /// <summary>
    /// Works out what a production run needs fed and what has been fed. Stock replenished into a run is the
    /// stock at its grader's packing-centre location (<see cref="EggGrader.PackingCenterLocation"/>).
    /// </summary>
    public class ProductionReplenishmentService
    {
        private readonly IInventoryService _inventoryService;

        public ProductionReplenishmentService(IInventoryService inventoryService)
        {
            _inventoryService = inventoryService;
        }

        /// <summary>
        /// One replenishment per material the run needs, in this order:
        /// <list type="bullet">
        /// <item>the supplies' egg products, one per product and lot (supplies naming the same product and lot
        /// share one), needing the sum of the supplies' quantities;</item>
        /// <item>the products' materials, one per material product, needing the sum of the material quantities;</item>
        /// <item>any other stock found at the run's location, one per product, needing nothing.</item>
        /// </list>
        /// Each handling unit's stock at the location (positive quantities) becomes a line of the first
        /// replenishment it fits (same product, and same lot when the replenishment names one). Lines are in the
        /// order they arrived at the location, so the first line is the one consumed first; Stock is the sum of
        /// the lines.
        /// </summary>
        public async Task<List<ProductionReplenishmentModel>> CalculateReplenishmentsAsync(ProductionRunModel productionRun)
        {
            ArgumentNullException.ThrowIfNull(productionRun);

            var needs = new List<Need>();
            foreach (ProductionRunSupply supply in productionRun.ProductionRunSupplies)
            {
                Guid? productId = supply.ProductId ?? supply.Product?.Id;
                if (productId is null)
                {
                    continue;
                }

                Guid? lotId = supply.LotId ?? supply.Lot?.Id;
                Need? need = needs.FirstOrDefault(n => n.IsSupply && n.ProductId == productId && n.LotId == lotId);
                if (need is null)
                {
                    string name = string.Join(" · ", new[] { supply.EggOrigin?.SupplierName, supply.Product?.Name, supply.Lot?.Code }
                        .Where(part => !string.IsNullOrWhiteSpace(part)));
                    need = new Need(productId.Value, lotId, isSupply: true, name);
                    needs.Add(need);
                }

                need.Model.Quantity += supply.Quantity;
                if (supply.Id is Guid supplyId)
                {
                    need.Model.ProductionRunSupplyIds.Add(supplyId);
                }
            }

            foreach (ProductionRunProduct runProduct in productionRun.ProductionRunProducts)
            {
                Guid? materialId = runProduct.MaterialProductId ?? runProduct.MaterialProduct?.Id;
                if (materialId is null)
                {
                    continue;
                }

                Need? need = needs.FirstOrDefault(n => !n.IsSupply && n.ProductId == materialId);
                if (need is null)
                {
                    need = new Need(materialId.Value, null, isSupply: false, runProduct.MaterialProduct?.Name);
                    needs.Add(need);
                }

                need.Model.Quantity += runProduct.MaterialQuantity;
                if (runProduct.Id is Guid productionRunProductId)
                {
                    need.Model.ProductionRunProductIds.Add(productionRunProductId);
                }
            }

            Guid? locationId = productionRun.EggGrader?.PackingCenterLocationId ?? productionRun.EggGrader?.PackingCenterLocation?.Id;
            if (locationId is null)
            {
                return needs.Select(n => n.Model).ToList();
            }

            List<StockLevel> stockLevels = await _inventoryService.GetStockLevelsAsync(
                new InventoryFilter { LocationIds = [locationId.Value] }, true, true);
            stockLevels = stockLevels.Where(s => s.Quantity > 0 && s.Product?.Id is not null).ToList();

            Dictionary<StockLevel, DateTime> arrivals = await GetArrivalDatesAsync(locationId.Value, stockLevels);
            foreach (StockLevel stockLevel in stockLevels.OrderBy(s => arrivals.TryGetValue(s, out DateTime date) ? date : DateTime.MinValue))
            {
                Guid productId = stockLevel.Product.Id!.Value;
                Need? need = needs.FirstOrDefault(n => n.IsSupply && n.ProductId == productId && (n.LotId is null || n.LotId == stockLevel.Lot?.Id))
                    ?? needs.FirstOrDefault(n => !n.IsSupply && n.ProductId == productId);
                if (need is null)
                {
                    need = new Need(productId, null, isSupply: false, stockLevel.Product.Name);
                    needs.Add(need);
                }

                need.Model.Lines.Add(new ProductionReplenishmentLineModel
                {
                    StockLevel = stockLevel,
                    Parent = need.Model,
                    Name = LineName(stockLevel),
                    Quantity = stockLevel.Quantity,
                });
                need.Model.Stock += stockLevel.Quantity;
            }

            return needs.Select(n => n.Model).ToList();
        }

        /// <summary>When each stock level's handling unit (or product and lot) last came into the location.</summary>
        private async Task<Dictionary<StockLevel, DateTime>> GetArrivalDatesAsync(Guid locationId, List<StockLevel> stockLevels)
        {
            var arrivals = new Dictionary<StockLevel, DateTime>(ReferenceEqualityComparer.Instance);
            if (stockLevels.Count == 0)
            {
                return arrivals;
            }

            List<StockMovement> movements = await _inventoryService.GetStockHistoryAsync(new InventoryFilter
            {
                LocationIds = [locationId],
                ProductIds = stockLevels.Select(s => s.Product.Id!.Value).Distinct().ToList(),
            });

            foreach (StockLevel stockLevel in stockLevels)
            {
                StockMovement? arrival = movements
                    .Where(m => m.Quantity > 0
                        && (m.LocationId is null || m.LocationId == locationId)
                        && m.ProductId == stockLevel.Product.Id
                        && m.LotId == stockLevel.Lot?.Id
                        && m.HandlingUnitId == stockLevel.HandlingUnit?.Id)
                    .MaxBy(m => m.Date);
                if (arrival is not null)
                {
                    arrivals[stockLevel] = arrival.Date;
                }
                else if (stockLevel.HandlingUnit is not null)
                {
                    arrivals[stockLevel] = stockLevel.HandlingUnit.CreatedAt;
                }
            }

            return arrivals;
        }

        /// <summary>E.g. "00012345600000001 · L2401 · 1080".</summary>
        private static string LineName(StockLevel stockLevel)
        {
            string? lot = stockLevel.Lot?.Code ?? stockLevel.Lot?.SupplierLotCode;
            string? handlingUnit = stockLevel.HandlingUnit?.HandlingUnitIdentifier;
            string name = string.Join(" · ", new[] { handlingUnit, lot }.Where(part => !string.IsNullOrWhiteSpace(part)));
            return name.Length > 0 ? name : stockLevel.Product.Name ?? stockLevel.Quantity.ToString("0.######", CultureInfo.InvariantCulture);
        }

        private sealed class Need
        {
            public Need(Guid productId, Guid? lotId, bool isSupply, string? name)
            {
                ProductId = productId;
                LotId = lotId;
                IsSupply = isSupply;
                Model = new ProductionReplenishmentModel { Name = name };
            }

            public Guid ProductId { get; }

            public Guid? LotId { get; }

            public bool IsSupply { get; }

            public ProductionReplenishmentModel Model { get; }
        }
    }
}
