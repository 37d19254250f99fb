namespace Shared.QR
{
    /// <summary>One scanned part ("mpQR,n,t=data") of a multi-part QR series: part n of t.</summary>
    public class QRCodePart
    {
        public QRCodePart(int partNumber, int totalParts, string data)
        {
            PartNumber = partNumber;
            TotalParts = totalParts;
            Data = data ?? string.Empty;
        }

        /// <summary>Starts at 1.</summary>
        public int PartNumber { get; }

        public int TotalParts { get; }

        public string Data { get; }
    }
}
