/*
 * Contract for fetching locations, optionally narrowed by search text or filter, with the named
 * related properties included.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface ILocationService
    {
        Task<List<Location>> GetAllAsync(string? search = null, LocationFilter? filter = null, string[]? includes = null);
    }
}
