namespace Shared.Common.ValueObjects
{
    /// <summary>The keys that name one stock level, sent to the server instead of the whole level.</summary>
    public record StockLevelReference(Guid ProductId, Guid? ProductPackagingId, Guid? LotId, Guid? HandlingUnitId, Guid LocationId)
    {
        public static StockLevelReference FromStockLevel(StockLevel stockLevel) =>
            new(stockLevel.Product.Id!.Value, stockLevel.ProductPackaging?.Id, stockLevel.Lot?.Id, stockLevel.HandlingUnit?.Id, stockLevel.Location.Id!.Value);
    }
}
