using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces
{
    public interface IProductionRunService
    {
        Task<List<ProductionRun>> GetUnfinishedAsync(string[]? includes = null);

        Task<ProductionRun?> FindByIdAsync(Guid id, string[]? includes = null);

        /// <summary>Moves the quantity of the referenced stock into the production run.</summary>
        Task AddReplenishmentAsync(Guid productionRunId, StockLevelReference stockLevel, decimal quantity);

        /// <summary>Moves the quantity of the referenced stock back from the run to the location.</summary>
        Task ReturnReplenishmentAsync(Guid productionRunId, StockLevelReference stockLevel, decimal quantity, Guid locationId);
    }
}
