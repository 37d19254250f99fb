namespace Shared.Client.Interfaces
{
    /// <summary>Calls the API server's hub methods over the <see cref="IApiClient"/> connection.</summary>
    public interface IApiHubClient
    {
        Task<T> InvokeAsync<T>(string method, params object?[] args);

        Task InvokeAsync(string method, params object?[] args);
    }
}
