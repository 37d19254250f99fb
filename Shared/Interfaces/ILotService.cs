using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Interfaces
{
    public interface ILotService
    {
        Task<List<Lot>> GetAllAsync(string? search = null, LotFilter? filter = null);

        Task<Lot?> FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>Creates (Id null) or updates the lot; returns its id.</summary>
        Task<Guid> SaveAsync(Lot lot);
    }
}
