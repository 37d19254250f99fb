/*
 * Requests one page of customers from the hub. It passes page, page size, search text, filter and
 * includes by position, so the hub method must take them in that order, and null values are sent
 * as null.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiCustomerService : ApiServiceBase, ICustomerService
    {
        public ApiCustomerService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<PagedResult<Customer>> GetPaginatedAsync(int page, int pageSize, string? search = null, CustomerFilter? filter = null, string[]? includeProperties = null) =>
            Hub.InvokeAsync<PagedResult<Customer>>("Customer_GetPaginatedAsync", page, pageSize, search, filter, includeProperties);
    }
}
