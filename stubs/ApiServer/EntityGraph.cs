// Stand-in for the scan terminal's API server: copies, flattening and navigation includes of stored entities.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Shared.Client.Network;

namespace ApiServer
{
    /// <summary>
    /// Entities are stored flat: a reference navigation <c>Xxx</c> with a sibling foreign key <c>XxxId</c> is kept
    /// only as the key, while owned lists (document lines, product packagings, ...) stay inside their owner.
    /// Results are copies with the requested navigation paths filled from the store.
    /// </summary>
    public static class EntityGraph
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo?> IdProperties = new();

        /// <summary>Options for reading the seed: the hub's options plus enums written as names.</summary>
        public static JsonSerializerOptions SeedJson { get; } = CreateSeedOptions();

        private static JsonSerializerOptions CreateSeedOptions()
        {
            JsonSerializerOptions options = HubJson.Configure(new JsonSerializerOptions(JsonSerializerDefaults.Web));
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }

        public static T Clone<T>(T value)
            where T : class
        {
            return (T)JsonSerializer.Deserialize(JsonSerializer.Serialize(value, value.GetType(), HubJson.Options), value.GetType(), HubJson.Options)!;
        }

        /// <summary>Moves every reference navigation into its foreign key (the navigation wins when both are set) and clears it, through owned lists.</summary>
        public static void Flatten(object entity)
        {
            Type type = entity.GetType();
            foreach (PropertyInfo property in type.GetProperties())
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                if (OwnedElementType(property.PropertyType) is not null)
                {
                    if (property.GetValue(entity) is IList list)
                    {
                        foreach (object? item in list)
                        {
                            if (item is not null)
                            {
                                Flatten(item);
                            }
                        }
                    }

                    continue;
                }

                PropertyInfo? foreignKey = ForeignKeyOf(type, property);
                if (foreignKey is null)
                {
                    continue;
                }

                object? target = property.GetValue(entity);
                if (target is not null)
                {
                    if (IdOf(target) is Guid id)
                    {
                        foreignKey.SetValue(entity, id);
                    }

                    property.SetValue(entity, null);
                }
            }
        }

        /// <summary>Fills the navigation path (e.g. "DocumentLines.Product.UOM") on <paramref name="entity"/>, resolving keys through <paramref name="resolve"/>.</summary>
        public static void Include(object entity, string path, Func<Type, Guid, object?> resolve)
        {
            int dot = path.IndexOf('.');
            string head = dot < 0 ? path : path[..dot];
            string? rest = dot < 0 ? null : path[(dot + 1)..];
            Type type = entity.GetType();
            PropertyInfo? property = type.GetProperty(head) ?? type.GetProperty(head, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property is null)
            {
                return;
            }

            object? value = property.GetValue(entity);
            if (value is IList list && OwnedElementType(property.PropertyType) is not null)
            {
                if (rest is not null)
                {
                    foreach (object? item in list)
                    {
                        if (item is not null)
                        {
                            Include(item, rest, resolve);
                        }
                    }
                }

                return;
            }

            if (value is null && ForeignKeyOf(type, property)?.GetValue(entity) is Guid id)
            {
                value = resolve(property.PropertyType, id);
                property.SetValue(entity, value);
            }

            if (value is not null && rest is not null)
            {
                Include(value, rest, resolve);
            }
        }

        /// <summary>Every entity reachable through owned lists, the root included.</summary>
        public static IEnumerable<object> SelfAndOwned(object entity)
        {
            yield return entity;
            foreach (PropertyInfo property in entity.GetType().GetProperties())
            {
                if (OwnedElementType(property.PropertyType) is not null && property.GetValue(entity) is IList list)
                {
                    foreach (object? item in list)
                    {
                        if (item is not null)
                        {
                            foreach (object inner in SelfAndOwned(item))
                            {
                                yield return inner;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Adds <paramref name="days"/> to every date of the entity and its owned children (the seed is dated relative to its SeedDate).</summary>
        public static void ShiftDates(object entity, int days)
        {
            foreach (object item in SelfAndOwned(entity))
            {
                foreach (PropertyInfo property in item.GetType().GetProperties())
                {
                    if (!property.CanWrite || (property.PropertyType != typeof(DateTime) && property.PropertyType != typeof(DateTime?)))
                    {
                        continue;
                    }

                    if (property.GetValue(item) is DateTime date && date != default)
                    {
                        property.SetValue(item, date.AddDays(days));
                    }
                }
            }
        }

        public static Guid? IdOf(object entity) => IdProperties.GetOrAdd(entity.GetType(), t => t.GetProperty("Id"))?.GetValue(entity) as Guid?;

        /// <summary>The element type of a List&lt;T&gt; of entities (classes with an Id), else null.</summary>
        private static Type? OwnedElementType(Type type)
        {
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(List<>))
            {
                return null;
            }

            Type element = type.GetGenericArguments()[0];
            return element.IsClass && element != typeof(string) && element.GetProperty("Id") is not null ? element : null;
        }

        private static PropertyInfo? ForeignKeyOf(Type type, PropertyInfo navigation)
        {
            if (!navigation.PropertyType.IsClass || navigation.PropertyType == typeof(string))
            {
                return null;
            }

            PropertyInfo? key = type.GetProperty(navigation.Name + "Id");
            return key is not null && key.PropertyType == typeof(Guid?) && key.CanWrite ? key : null;
        }
    }
}
