/*
 * Asks the server for its version string and parses it as a NuGetVersion for comparison on the
 * client.
 */
using NuGet.Versioning;
using Shared.Client.Interfaces;

namespace Shared.Client.Services
{
    public class ApiReleaseService : ApiServiceBase
    {
        public ApiReleaseService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>The server's version; null when it sends none that parses.</summary>
        public async Task<NuGetVersion?> GetServerVersionAsync()
        {
            string? version = await Hub.InvokeAsync<string?>("Release_GetServerVersionAsync");
            // TryParse fails on null or malformed text, so any such reply becomes null instead of
            // throwing.
            return NuGetVersion.TryParse(version, out NuGetVersion? parsed) ? parsed : null;
        }
    }
}
