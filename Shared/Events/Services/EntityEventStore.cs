/*
 * Dispatches events that arrive as a key plus JSON text to typed handlers in the same process.
 * RegisterHandler files each handler under the key EventKeys gives for its event type and
 * remembers that type. Publish looks up the key, deserializes the JSON once into the remembered
 * type and calls each handler with the same object. One lock guards the handler table;
 * deserialization and handler calls run outside it.
 */
using System.Text.Json;
using Shared.Client.Network;
using Shared.Events.Interfaces;

namespace Shared.Events.Services
{
    public class EntityEventStore : IEntityEventStore
    {
        private readonly object _lock = new();
        /// <summary>
        /// Each key maps to its event type and a list of pairs. The original delegate is kept so
        /// UnregisterHandler can find it, alongside a wrapper that casts the object back to the
        /// event type.
        /// </summary>
        private readonly Dictionary<string, (Type Type, List<(Delegate Handler, Action<object> Invoke)> Handlers)> _handlers = [];

        public void RegisterHandler<TEvent>(Action<TEvent> handler)
        {
            string key = EventKeys.Of(typeof(TEvent));
            lock (_lock)
            {
                if (!_handlers.TryGetValue(key, out var entry))
                {
                    // The first registration for a key fixes the type Publish deserializes into.
                    entry = (typeof(TEvent), []);
                    _handlers[key] = entry;
                }
                // Registering the same handler twice adds two entries, so it runs twice and needs
                // two unregisters.
                entry.Handlers.Add((handler, e => handler((TEvent)e)));
            }
        }

        public void UnregisterHandler<TEvent>(Action<TEvent> handler)
        {
            string key = EventKeys.Of(typeof(TEvent));
            lock (_lock)
            {
                if (_handlers.TryGetValue(key, out var entry))
                {
                    // Delegate equality means the same method and target, so only an equivalent
                    // delegate, such as the same method group or a lambda instance kept by the
                    // caller, removes an entry; one entry is removed per call.
                    int index = entry.Handlers.FindIndex(h => h.Handler.Equals(handler));
                    if (index >= 0)
                    {
                        entry.Handlers.RemoveAt(index);
                    }
                }
            }
        }

        public void Publish(string eventKey, string json)
        {
            Type type;
            Action<object>[] handlers;
            lock (_lock)
            {
                // With no handlers, the JSON is never parsed.
                if (!_handlers.TryGetValue(eventKey, out var entry) || entry.Handlers.Count == 0)
                {
                    return;
                }
                type = entry.Type;
                // The handlers are copied while locked and called after the lock is released, so a
                // handler may register or unregister without deadlocking or changing the list
                // being iterated.
                handlers = [.. entry.Handlers.Select(h => h.Invoke)];
            }

            object? evt;
            try
            {
                evt = JsonSerializer.Deserialize(json, type, HubJson.Options);
            }
            catch (Exception ex)
            {
                // Unreadable JSON is logged and dropped; no handler runs and nothing is thrown to
                // the caller.
                Console.WriteLine($"EntityEventStore: cannot read {eventKey}: {ex.Message}");
                return;
            }
            // JSON text "null" deserializes to null and is dropped silently.
            if (evt is null)
            {
                return;
            }

            foreach (Action<object> handler in handlers)
            {
                // Each handler is isolated: one throwing is logged and the rest still run.
                try
                {
                    handler(evt);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"EntityEventStore: handler for {eventKey} failed: {ex.Message}");
                }
            }
        }
    }
}
