using NuGet.Versioning;

namespace Shared.Client.Interfaces
{
    public interface IAppHelperService
    {
        /// <summary>Version of the running client.</summary>
        NuGetVersion RuntimeVersion { get; }
    }
}
