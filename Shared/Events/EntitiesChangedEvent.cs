namespace Shared.Events
{
    /// <summary>Several entities of one type changed in the same way.</summary>
    public class EntitiesChangedEvent<TEntity, TKey>
    {
        public Guid? SyncId { get; set; }
        public List<TKey> Ids { get; set; } = [];
        public DbEventType EventType { get; set; }
    }
}
