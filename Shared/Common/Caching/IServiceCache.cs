namespace Shared.Common.Caching
{
    /// <summary>App-wide cache the API services may keep results in.</summary>
    public interface IServiceCache
    {
    }
}
