/*
 * Returns every handling unit type from the hub in one call with no arguments.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiHandlingUnitTypeService : ApiServiceBase, IHandlingUnitTypeService
    {
        public ApiHandlingUnitTypeService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<HandlingUnitType>> GetAllAsync() =>
            Hub.InvokeAsync<List<HandlingUnitType>>("HandlingUnitType_GetAllAsync");
    }
}
