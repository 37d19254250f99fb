/*
 * Contract for fetching all lot types as a list, asynchronously.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface ILotTypeService
    {
        Task<List<LotType>> GetAllAsync();
    }
}
