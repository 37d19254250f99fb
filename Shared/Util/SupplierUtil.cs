namespace Shared.Util
{
    /// <summary>Navigation paths to load with a supplier.</summary>
    public static class SupplierUtil
    {
        /// <summary>A supplier about to be edited and saved back: its product types and egg producer sites.</summary>
        public static readonly string[] EditIncludes =
        [
            "SupplierProductTypes",
            "EggProducerSites",
        ];
    }
}
