// Stands in for CodeBeam's MudBlazor extensions (MudExtensions), built on MudBlazor, for this project.
using Microsoft.Extensions.DependencyInjection;

namespace MudExtensions.Services;

public static class ExtensionServiceCollectionExtensions
{
    /// <summary>Kept for the client's startup call; the stand-in components need no services of their own.</summary>
    public static IServiceCollection AddMudExtensions(this IServiceCollection services) => services;
}
