/*
 * Starts one in-process API server per test class through xUnit's class fixture lifecycle and
 * shuts it down afterwards. It exposes the app, its base address and the print log path the server
 * writes jobs to.
 */
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

namespace Server.Tests.Harness
{
    /// <summary>The API server stand-in, started on 127.0.0.1 at a free port with fresh seed data.</summary>
    public sealed class ApiServerFixture : IAsyncLifetime
    {
        public WebApplication App { get; private set; } = null!;

        public Uri Url { get; private set; } = null!;

        /// <summary>
        /// A new file name for each fixture, so separate classes never share print jobs.
        /// </summary>
        public string PrintLog { get; } = Path.Combine(Path.GetTempPath(), $"print-jobs-{Guid.NewGuid():N}.log");

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system choose a free port, which is why Url can be read
            // from the server's address feature only after StartAsync.
            App = ApiServerApp.Build(["--urls", "http://127.0.0.1:0", "--PrintLog", PrintLog, "--Logging:LogLevel:Default", "Warning"]);
            await App.StartAsync();
            Url = new Uri(App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
            // The file is deleted after the server has stopped, so no job is written after it is
            // gone; File.Delete does nothing if the file was never created.
            File.Delete(PrintLog);
        }
    }
}
