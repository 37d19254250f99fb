/*
 * Contract for fetching the single company record, asynchronously.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface ICompanyService
    {
        Task<Company> GetAsync();
    }
}
