/*
 * Contract for finding one terminal by id, listing terminals by type code, and saving or updating
 * a terminal; the finders return null when there is no match.
 */
using Shared.Common.Entities;
using Shared.Common.RequestFeatures;

namespace Shared.Interfaces
{
    public interface ITerminalService
    {
        Task<Terminal?> FindByIdAsync(Guid id, string[]? includes = null);

        Task<Terminal?> FindByIdAsync(Guid id, QueryStringParameters? parameters);

        Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode);

        Task SaveAsync(Terminal terminal);

        /// <summary>Updates the terminal; <paramref name="reason"/> is recorded with the change.</summary>
        Task UpdateAsync(Terminal terminal, string? reason);
    }
}
