namespace Shared.Client.Services
{
    /// <summary>The values of a box QR code "GTIN|LOT|YYMMDD" (lot and date may be empty).</summary>
    public class BarcodeBoxQrData
    {
        public string Gtin { get; set; } = string.Empty;

        public string? LotCode { get; set; }

        public DateTime? BestBeforeDate { get; set; }
    }
}
