/*
 * Reads the company record from the hub in a single call with no arguments and returns it as a
 * Company.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiCompanyService : ApiServiceBase, ICompanyService
    {
        public ApiCompanyService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<Company> GetAsync() =>
            Hub.InvokeAsync<Company>("Company_GetAsync");
    }
}
