using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface IHandlingUnitService
    {
        Task<List<HandlingUnit>> GetByIdsAsync(IEnumerable<Guid?> ids);

        /// <summary>Finds the handling unit by its label code (SSCC or LPN).</summary>
        Task<HandlingUnit?> FindByLabelCodeAsync(string labelCode);

        /// <summary>Creates (Id null) or updates the handling unit; returns its id.</summary>
        Task<Guid> SaveAsync(HandlingUnit handlingUnit);
    }
}
