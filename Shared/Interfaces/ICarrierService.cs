/*
 * Contract for fetching all carriers as a list, asynchronously.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface ICarrierService
    {
        Task<List<Carrier>> GetAllAsync();
    }
}
