namespace Shared.Util
{
    /// <summary>Navigation paths to load with a product.</summary>
    public static class ProductUtil
    {
        /// <summary>What a document or offline shipment line needs from its product: units, packagings, tracking and type.</summary>
        public static readonly string[] MinimalIncludes =
        [
            "UOM",
            "ProductType",
            "StockTrackingType",
            "EggProductionSystem",
            "ProductUoms",
            "ProductUoms.UOM",
            "ProductPackagings",
        ];
    }
}
