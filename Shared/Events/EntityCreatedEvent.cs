/*
 * Message carrying a newly created entity and an optional sync id.
 */
namespace Shared.Events
{
    public class EntityCreatedEvent<TEntity, TKey>
    {
        public Guid? SyncId { get; set; }
        public TEntity Entity { get; set; } = default!;
    }
}
