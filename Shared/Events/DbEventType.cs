/*
 * Kinds of change an entity event reports: created, updated, deleted.
 */
namespace Shared.Events
{
    public enum DbEventType
    {
        Created,
        Updated,
        Deleted
    }
}
