namespace Shared.Client.Services
{
    /// <summary>The values of a GS1 element string, by application identifier (AI).</summary>
    public class BarcodeGs1Data
    {
        /// <summary>AI 00: the SSCC of a logistic unit (18 digits).</summary>
        public string? Sscc { get; set; }

        /// <summary>AI 01: the GTIN of the trade item.</summary>
        public string? Gtin { get; set; }

        /// <summary>AI 02: the GTIN of the trade items contained in a logistic unit.</summary>
        public string? ContentGtin { get; set; }

        /// <summary>AI 10.</summary>
        public string? BatchOrLot { get; set; }

        /// <summary>AI 15 (best before), else AI 17 (expiry).</summary>
        public DateTime? BestBeforeDate { get; set; }

        /// <summary>AI 30: variable count of items.</summary>
        public int? VariableCount { get; set; }

        /// <summary>AI 37: count of trade items contained in a logistic unit.</summary>
        public int? TradeItemCount { get; set; }
    }
}
