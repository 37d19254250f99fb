/*
 * Contract for fetching all product types as a list, asynchronously.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface IProductTypeService
    {
        Task<List<ProductType>> GetAllAsync();
    }
}
