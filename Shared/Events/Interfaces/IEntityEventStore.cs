namespace Shared.Events.Interfaces
{
    /// <summary>Hands the events the server pushes to the handlers registered for their type.</summary>
    public interface IEntityEventStore
    {
        void RegisterHandler<TEvent>(Action<TEvent> handler);

        void UnregisterHandler<TEvent>(Action<TEvent> handler);

        /// <summary>Deserializes <paramref name="json"/> and calls the handlers registered under <paramref name="eventKey"/>.</summary>
        void Publish(string eventKey, string json);
    }
}
