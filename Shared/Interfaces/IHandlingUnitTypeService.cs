/*
 * Contract for fetching all handling unit types, asynchronously.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface IHandlingUnitTypeService
    {
        Task<List<HandlingUnitType>> GetAllAsync();
    }
}
