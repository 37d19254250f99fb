/*
 * Returns every lot type from the hub in one call with no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiLotTypeService : ApiServiceBase, ILotTypeService
    {
        public ApiLotTypeService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<LotType>> GetAllAsync() =>
            Hub.InvokeAsync<List<LotType>>("LotType_GetAllAsync");
    }
}
