namespace Shared.Interfaces
{
    /// <summary>Server-side counters; each call hands out a new number.</summary>
    public interface ISequenceCounterService
    {
        /// <summary>Next serial reference for an SSCC (without company prefix and check digit).</summary>
        Task<long> GetNextSsccNumberAsync();

        /// <summary>Next serial number for an LPN.</summary>
        Task<long> GetNextLpnNumberAsync();
    }
}
