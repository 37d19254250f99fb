// Stand-in for the scan terminal's API server: builds the web app (hub, client files, data).
using Shared.Client.Network;

namespace ApiServer
{
    /// <summary>
    /// The server: the SignalR hub at /hubs/api, the client app under /scan-terminal/ and a fresh in-memory store
    /// per app. Configuration: <c>Seed</c> (default seed.json beside the program), <c>PrintLog</c> (default
    /// print-jobs.log in the current directory).
    /// </summary>
    public static class ApiServerApp
    {
        public const string BasePath = "/scan-terminal";

        /// <summary>Builds the app; a test can start it with <c>--urls http://127.0.0.1:0</c> and read the bound address.</summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(ApiServerApp).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.WebHost.UseStaticWebAssets();

            string seedPath = builder.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            string printLogPath = Path.GetFullPath(builder.Configuration["PrintLog"] ?? "print-jobs.log");
            builder.Services.AddSingleton(_ => ApiStore.Load(seedPath, printLogPath));
            builder.Services.AddHostedService<LeaseExpiryService>();
            builder.Services.AddSignalR(o => o.MaximumReceiveMessageSize = 4 * 1024 * 1024)
                .AddJsonProtocol(o => HubJson.Configure(o.PayloadSerializerOptions));

            WebApplication app = builder.Build();
            app.Services.GetRequiredService<ApiStore>();
            app.UseBlazorFrameworkFiles(BasePath);
            app.UseStaticFiles();

            // Package assets (MudBlazor's _content) are served at the root; the client asks for them under its base path.
            app.Use((context, next) =>
            {
                if (context.Request.Path.StartsWithSegments(BasePath + "/_content", out PathString rest))
                {
                    context.Request.Path = "/_content" + rest;
                }

                return next(context);
            });
            app.UseStaticFiles();
            app.MapHub<ApiHub>("/hubs/api");
            app.MapGet("/", () => Results.Redirect(BasePath + "/"));
            app.MapFallbackToFile(BasePath + "/{*path:nonfile}", "scan-terminal/index.html");
            return app;
        }
    }
}
