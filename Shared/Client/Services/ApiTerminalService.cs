/*
 * Reads terminals by id or terminal type code and writes them back through the hub's single update
 * method.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.RequestFeatures;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiTerminalService : ApiServiceBase, ITerminalService
    {
        public ApiTerminalService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<Terminal?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<Terminal?>("Terminal_FindByIdAsync", id, includes);

        /// <summary>
        /// Only the Includes of the query parameters are used. Null parameters give null includes,
        /// the same as the plain overload.
        /// </summary>
        public Task<Terminal?> FindByIdAsync(Guid id, QueryStringParameters? parameters) =>
            FindByIdAsync(id, parameters?.Includes);

        public Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode) =>
            Hub.InvokeAsync<List<Terminal>>("Terminal_GetByTerminalTypeCodeAsync", terminalTypeCode);

        /// <summary>The hub has no separate save: an update without a reason.</summary>
        public Task SaveAsync(Terminal terminal) =>
            UpdateAsync(terminal, null);

        public Task UpdateAsync(Terminal terminal, string? reason) =>
            Hub.InvokeAsync("Terminal_UpdateAsync", terminal, reason);
    }
}
