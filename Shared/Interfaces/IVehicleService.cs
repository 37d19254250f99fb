/*
 * Contract for fetching all vehicles as a list, asynchronously.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface IVehicleService
    {
        Task<List<Vehicle>> GetAllAsync();
    }
}
