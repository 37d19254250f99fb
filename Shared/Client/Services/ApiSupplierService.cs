/*
 * Gives hub access to suppliers: lookup by id with optional includes, saving, which returns the
 * supplier's id, and paged listing. The paged call sends page, page size, search text, filter and
 * includes by position.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiSupplierService : ApiServiceBase, ISupplierService
    {
        public ApiSupplierService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<Supplier?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<Supplier?>("Supplier_FindByIdAsync", id, includes);

        public Task<Guid> SaveAsync(Supplier supplier) =>
            Hub.InvokeAsync<Guid>("Supplier_SaveAsync", supplier);

        public Task<PagedResult<Supplier>> GetPaginatedAsync(int page, int pageSize, string? search = null, SupplierFilter? filter = null, string[]? includeProperties = null) =>
            Hub.InvokeAsync<PagedResult<Supplier>>("Supplier_GetPaginatedAsync", page, pageSize, search, filter, includeProperties);
    }
}
