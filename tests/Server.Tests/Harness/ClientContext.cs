using Bunit;
using Server.Client.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using ApiServer;
using Shared.Client.Interfaces;

namespace Server.Tests.Harness
{
    /// <summary>
    /// A bUnit context holding the client's services as Program wires them, with the page's origin at the
    /// API server stand-in, as when the app is served from it.
    /// </summary>
    public class ClientContext : BunitContext
    {
        public ClientContext(ApiServerFixture server)
        {
            Server = server;
            JSInterop.Mode = JSRuntimeMode.Loose;
            global::Server.Client.Program.AddServices(Services);
            Services.AddSingleton<NavigationManager>(new ServerNavigationManager(new Uri(server.Url, ApiServerApp.BasePath + "/").ToString()));
        }

        public ApiServerFixture Server { get; }

        public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

        /// <summary>Renders the app's layout with <paramref name="body"/> as its page, with the terminal id the app remembers in local storage.</summary>
        public IRenderedComponent<MainLayout> RenderApp(Guid? storedTerminalId, RenderFragment body)
        {
            JSInterop.Setup<string?>(i => i.Identifier == "localStorage.getItem").SetResult(storedTerminalId is null ? null : $"\"{storedTerminalId}\"");
            return Render<MainLayout>(p => p.Add(x => x.Body, body));
        }

        /// <summary>Connects the app's hub client as the given terminal, as the layout does once a terminal is chosen.</summary>
        public async Task ConnectAsync(Guid? terminalId)
        {
            var apiClient = Get<IApiClient>();
            Get<IApiHubClient>();
            await apiClient.InitAsync(Server.Url.Host, Server.Url.Port, terminalId);
            Assert.True(await apiClient.TryConnectAsync(false));
        }

        private sealed class ServerNavigationManager : NavigationManager
        {
            public ServerNavigationManager(string baseUri) => Initialize(baseUri, baseUri);

            protected override void NavigateToCore(string uri, NavigationOptions options)
            {
                Uri = ToAbsoluteUri(uri).ToString();
                NotifyLocationChanged(false);
            }
        }
    }
}
