/*
 * Reads unfinished production runs, or one run by id, and records replenishments added to or
 * returned from a run.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiProductionRunService : ApiServiceBase, IProductionRunService
    {
        public ApiProductionRunService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>
        /// Wrapping includes in an array keeps it as one argument. A string[] alone would itself
        /// become the params array, sending each include as a separate argument, or no array at all
        /// when null.
        /// </summary>
        public Task<List<ProductionRun>> GetUnfinishedAsync(string[]? includes = null) =>
            Hub.InvokeAsync<List<ProductionRun>>("ProductionRun_GetUnfinishedAsync", [includes]);

        public Task<ProductionRun?> FindByIdAsync(Guid id, string[]? includes = null) =>
            Hub.InvokeAsync<ProductionRun?>("ProductionRun_FindByIdAsync", id, includes);

        public Task AddReplenishmentAsync(Guid productionRunId, StockLevelReference stockLevel, decimal quantity) =>
            Hub.InvokeAsync("ProductionRun_AddReplenishmentAsync", productionRunId, stockLevel, quantity);

        /// <summary>
        /// A return also sends the location id, after the quantity.
        /// </summary>
        public Task ReturnReplenishmentAsync(Guid productionRunId, StockLevelReference stockLevel, decimal quantity, Guid locationId) =>
            Hub.InvokeAsync("ProductionRun_ReturnReplenishmentAsync", productionRunId, stockLevel, quantity, locationId);
    }
}
