namespace Shared.DI.Infrastructure
{
    /// <summary>The app's service provider, for code that cannot take constructor injection.</summary>
    public static class ServiceLocator
    {
        public static IServiceProvider ServiceProvider { get; set; } = null!;
    }
}
