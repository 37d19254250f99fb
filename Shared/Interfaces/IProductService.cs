using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface IProductService
    {
        Task<Product?> FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>Page numbers start at 1.</summary>
        Task<PagedResult<Product>> GetPaginatedAsync(int page, int pageSize, string? search = null, ProductFilter? filter = null, string[]? includeProperties = null);

        /// <summary>The product having a packaging with this GTIN (GTINs compare as 14 digits, left-padded with zeros), with its packagings.</summary>
        Task<Product?> FindByPackagingGTINAsync(string gtin);

        /// <summary>The product whose Barcode is <paramref name="barcode"/>.</summary>
        Task<Product?> FindByBarcodeAsync(string barcode);

        /// <summary>The product whose reference (Code) is <paramref name="reference"/>.</summary>
        Task<Product?> FindByReferenceAsync(string reference);

        /// <summary>The product the supplier sells under this GTIN.</summary>
        Task<Product?> FindBySupplierGTINAsync(Guid supplierId, string gtin);

        /// <summary>The product the supplier sells under this reference (the supplier's own product code).</summary>
        Task<Product?> FindBySupplierReferenceAsync(Guid supplierId, string reference);
    }
}
