/*
 * Returns every product type from the hub in one call with no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiProductTypeService : ApiServiceBase, IProductTypeService
    {
        public ApiProductTypeService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<ProductType>> GetAllAsync() =>
            Hub.InvokeAsync<List<ProductType>>("ProductType_GetAllAsync");
    }
}
