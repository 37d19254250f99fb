/*
 * Message carrying an updated entity and an optional sync id.
 */
namespace Shared.Events
{
    public class EntityUpdatedEvent<TEntity, TKey>
    {
        public Guid? SyncId { get; set; }
        public TEntity Entity { get; set; } = default!;
    }
}
