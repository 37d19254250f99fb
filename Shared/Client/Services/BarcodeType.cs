namespace Shared.Client.Services
{
    /// <summary>What a scanned code was recognised as (see <see cref="BarcodeProcessor"/>).</summary>
    public enum BarcodeType
    {
        /// <summary>Nothing known: no product, handling unit or GS1 data matched.</summary>
        Unknown = 0,

        /// <summary>A plain product code or barcode that matched a product.</summary>
        Product = 1,

        /// <summary>GS1 element string; the AI values are in <see cref="BarcodeParseResult.Gs1Data"/> (null when it could not be read).</summary>
        Gs1 = 2,

        /// <summary>The label (SSCC or LPN) of a known handling unit; its id is in <see cref="BarcodeParseResult.HandlingUnitId"/>.</summary>
        HandlingUnit = 3,

        /// <summary>
        /// Same value as <see cref="HandlingUnit"/>: an SSCC scan resolves to the handling unit it labels, and
        /// the offline shipment page names that result Sscc. An SSCC of no known handling unit is returned as
        /// <see cref="Gs1"/> with only <see cref="BarcodeGs1Data.Sscc"/> set.
        /// </summary>
        Sscc = HandlingUnit,

        /// <summary>The QR code on a box, "GTIN|LOT|YYMMDD"; the values are in <see cref="BarcodeParseResult.DraralixBoxQrData"/>.</summary>
        DraralixBoxQr = 4,
    }
}
