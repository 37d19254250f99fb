/*
 * Lists terminal printers from the hub, optionally with related data named in includes.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiTerminalPrinterService : ApiServiceBase, ITerminalPrinterService
    {
        public ApiTerminalPrinterService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>
        /// Wrapped so the includes array reaches the hub as one argument instead of becoming the
        /// params array.
        /// </summary>
        public Task<List<TerminalPrinter>> GetAllAsync(string[]? includes = null) =>
            Hub.InvokeAsync<List<TerminalPrinter>>("TerminalPrinter_GetAllAsync", [includes]);
    }
}
