using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface ISupplierService
    {
        Task<Supplier?> FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>Creates (Id null) or updates the supplier with its product types and producer sites; returns its id.</summary>
        Task<Guid> SaveAsync(Supplier supplier);

        /// <summary>Page numbers start at 1.</summary>
        Task<PagedResult<Supplier>> GetPaginatedAsync(int page, int pageSize, string? search = null, SupplierFilter? filter = null, string[]? includeProperties = null);
    }
}
