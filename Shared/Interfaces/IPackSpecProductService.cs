/*
 * Declares no members, so implementations owe nothing through it.
 */
namespace Shared.Interfaces
{
    public interface IPackSpecProductService
    {
    }
}
