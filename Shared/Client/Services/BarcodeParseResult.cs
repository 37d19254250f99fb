namespace Shared.Client.Services
{
    /// <summary>What <see cref="BarcodeProcessor"/> made of one scanned code.</summary>
    public class BarcodeParseResult
    {
        public BarcodeType BarcodeType { get; set; }

        /// <summary>The matched product; null when the code names no known product.</summary>
        public Guid? ProductId { get; set; }

        /// <summary>The matched packaging of <see cref="ProductId"/>, when the code was a packaging GTIN.</summary>
        public Guid? ProductPackagingId { get; set; }

        /// <summary>Set when <see cref="BarcodeType"/> is <see cref="BarcodeType.HandlingUnit"/>.</summary>
        public Guid? HandlingUnitId { get; set; }

        public BarcodeGs1Data? Gs1Data { get; set; }

        public BarcodeBoxQrData? DraralixBoxQrData { get; set; }
    }
}
