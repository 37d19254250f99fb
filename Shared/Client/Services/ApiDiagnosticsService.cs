/*
 * Sends a finished performance trace result to the server; the task completes when the hub call
 * does and carries no value.
 */
using Shared.Client.Interfaces;
using Shared.Common.Diagnostics;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDiagnosticsService : ApiServiceBase, IDiagnosticsService
    {
        public ApiDiagnosticsService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task LogPerfTraceAsync(PerfTrace.PerfTraceResult result) =>
            Hub.InvokeAsync("Diagnostics_LogPerfTraceAsync", result);
    }
}
