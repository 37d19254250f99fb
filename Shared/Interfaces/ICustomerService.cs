/*
 * Contract for fetching customers one page at a time, optionally narrowed by search text and a
 * filter, with the named related properties included.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface ICustomerService
    {
        /// <summary>Page numbers start at 1.</summary>
        Task<PagedResult<Customer>> GetPaginatedAsync(int page, int pageSize, string? search = null, CustomerFilter? filter = null, string[]? includeProperties = null);
    }
}
