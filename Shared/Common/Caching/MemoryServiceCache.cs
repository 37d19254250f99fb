/*
 * Declares an in-memory IServiceCache type that defines no members here.
 */
namespace Shared.Common.Caching
{
    public class MemoryServiceCache : IServiceCache
    {
    }
}
