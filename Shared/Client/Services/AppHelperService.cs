using System.Reflection;
using NuGet.Versioning;
using Shared.Client.Interfaces;

namespace Shared.Client.Services
{
    public class AppHelperService : IAppHelperService
    {
        public static AppHelperService Instance { get; } = new();

        /// <summary>The entry (client) assembly's version, or this library's when there is none.</summary>
        public NuGetVersion RuntimeVersion { get; } = new(
            Assembly.GetEntryAssembly()?.GetName().Version
            ?? typeof(AppHelperService).Assembly.GetName().Version
            ?? new Version(0, 0, 0));
    }
}
