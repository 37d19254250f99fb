/*
 * Contract for fetching terminal printers with the named related properties included.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface ITerminalPrinterService
    {
        Task<List<TerminalPrinter>> GetAllAsync(string[]? includes = null);
    }
}
