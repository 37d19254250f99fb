namespace Shared.QR
{
    /// <summary>Largest data (characters) one part of a multi-part QR series may carry.</summary>
    public static class MaxPartSizeDefs
    {
        /// <summary>What a handheld terminal's scanner reads reliably from one QR code.</summary>
        public const int Client = 1000;
    }
}
