using Shared.Client.Interfaces;

namespace Shared.Client.Services
{
    /// <summary>Base of the Api*Service classes: each method calls the hub method "Entity_MethodAsync" with its own arguments.</summary>
    public abstract class ApiServiceBase
    {
        protected ApiServiceBase(IApiHubClient hub)
        {
            Hub = hub;
        }

        protected IApiHubClient Hub { get; }
    }
}
