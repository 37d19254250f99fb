/*
 * Contract for recording a performance trace result, asynchronously.
 */
using Shared.Common.Diagnostics;

namespace Shared.Interfaces
{
    public interface IDiagnosticsService
    {
        Task LogPerfTraceAsync(PerfTrace.PerfTraceResult result);
    }
}
