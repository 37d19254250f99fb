namespace Shared.Util
{
    /// <summary>Navigation paths to load with a production run.</summary>
    public static class ProductionRunUtil
    {
        /// <summary>What the production run page and its replenishment calculation read.</summary>
        public static readonly string[] Includes =
        [
            "EggGrader",
            "EggGrader.PackingCenterLocation",
            "ProductionRunStatus",
            "ProductionRunSupplies",
            "ProductionRunSupplies.ProductionRunSupplyStatus",
            "ProductionRunSupplies.Product",
            "ProductionRunSupplies.Lot",
            "ProductionRunProducts",
            "ProductionRunProducts.ProductionState",
            "ProductionRunProducts.Product",
            "ProductionRunProducts.MaterialProduct",
        ];
    }
}
