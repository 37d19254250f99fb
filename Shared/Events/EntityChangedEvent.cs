namespace Shared.Events
{
    /// <summary>One entity was created, updated or deleted.</summary>
    public class EntityChangedEvent<TEntity, TKey>
    {
        public Guid? SyncId { get; set; }
        public TKey? Id { get; set; }
        public DbEventType EventType { get; set; }
    }
}
