/*
 * Gives hub access to products: lookup by id, paging, and lookups by packaging GTIN, barcode,
 * reference, or a supplier's GTIN or reference. Each method is one hub call with its arguments
 * passed by position.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiProductService : ApiServiceBase, IProductService
    {
        public ApiProductService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<Product?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<Product?>("Product_FindByIdAsync", id, includes);

        public Task<PagedResult<Product>> GetPaginatedAsync(int page, int pageSize, string? search = null, ProductFilter? filter = null, string[]? includeProperties = null) =>
            Hub.InvokeAsync<PagedResult<Product>>("Product_GetPaginatedAsync", page, pageSize, search, filter, includeProperties);

        public Task<Product?> FindByPackagingGTINAsync(string gtin) =>
            Hub.InvokeAsync<Product?>("Product_FindByPackagingGTINAsync", gtin);

        public Task<Product?> FindByBarcodeAsync(string barcode) =>
            Hub.InvokeAsync<Product?>("Product_FindByBarcodeAsync", barcode);

        public Task<Product?> FindByReferenceAsync(string reference) =>
            Hub.InvokeAsync<Product?>("Product_FindByReferenceAsync", reference);

        /// <summary>
        /// The supplier-scoped lookups send the supplier id first and the code second, and return
        /// null when nothing matches.
        /// </summary>
        public Task<Product?> FindBySupplierGTINAsync(Guid supplierId, string gtin) =>
            Hub.InvokeAsync<Product?>("Product_FindBySupplierGTINAsync", supplierId, gtin);

        public Task<Product?> FindBySupplierReferenceAsync(Guid supplierId, string reference) =>
            Hub.InvokeAsync<Product?>("Product_FindBySupplierReferenceAsync", supplierId, reference);
    }
}
