// Stand-in for the CloneExtensions package, written for this project (not the published library).
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CloneExtensions;

/// <summary>Deep copies object graphs by reflection over public members and collections.</summary>
public static class CloneFactory
{
    private static readonly ConcurrentDictionary<Type, (Func<object, object?> Get, Action<object, object?> Set)[]> MemberCache = new();
    private static readonly MethodInfo MemberwiseCloneMethod =
        typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>
    /// Returns a deep copy of <paramref name="source"/>: public settable properties and public fields are
    /// copied recursively, arrays and collections are rebuilt with cloned items, and an object reached
    /// twice (shared reference or cycle) is cloned once. Strings, primitives, enums and similar immutable
    /// values are kept as is; delegates and events are not copied.
    /// </summary>
    public static T GetClone<T>(this T source) =>
        (T)Clone(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance))!;

    private static object? Clone(object? source, Dictionary<object, object> map)
    {
        if (source is null || source is Delegate) return null;
        var type = source.GetType();
        if (IsImmutable(type) || source is Type) return source;
        if (type.IsValueType) return CopyMembers(source, MemberwiseCloneMethod.Invoke(source, null)!, map);
        if (map.TryGetValue(source, out var done)) return done;
        // Read-only wrappers and immutable collections cannot be refilled, so they are shared.
        if (source is IList { IsReadOnly: true } or IDictionary { IsReadOnly: true }) return source;

        if (source is Array array)
        {
            var copyArray = (Array)array.Clone();
            map[source] = copyArray;
            if (IsImmutable(type.GetElementType()!)) return copyArray;
            var index = new int[array.Rank];
            for (var n = 0; n < array.Length; n++)
            {
                for (int d = array.Rank - 1, rest = n; d >= 0; d--)
                {
                    var length = array.GetLength(d);
                    index[d] = array.GetLowerBound(d) + rest % length;
                    rest /= length;
                }
                copyArray.SetValue(Clone(array.GetValue(index), map), index);
            }
            return copyArray;
        }

        var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
        var copy = ctor is null ? RuntimeHelpers.GetUninitializedObject(type) : ctor.Invoke(null);
        map[source] = copy;
        CopyMembers(source, copy, map);

        switch (source)
        {
            case IDictionary dictionary when copy is IDictionary target:
                target.Clear();
                foreach (DictionaryEntry entry in dictionary)
                    target.Add(Clone(entry.Key, map)!, Clone(entry.Value, map));
                break;
            case IList list when copy is IList target:
                target.Clear();
                foreach (var item in list) target.Add(Clone(item, map));
                break;
            case IEnumerable items when GenericCollection(type) is { } collection:
                collection.GetMethod("Clear")!.Invoke(copy, null);
                var add = collection.GetMethod("Add")!;
                foreach (var item in items) add.Invoke(copy, [Clone(item, map)]);
                break;
        }
        return copy;
    }

    private static object CopyMembers(object source, object copy, Dictionary<object, object> map)
    {
        foreach (var (get, set) in MemberCache.GetOrAdd(source.GetType(), FindMembers))
            set(copy, Clone(get(source), map));
        return copy;
    }

    private static (Func<object, object?>, Action<object, object?>)[] FindMembers(Type type)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
        var properties = type.GetProperties(flags)
            .Where(p => p.GetMethod?.IsPublic == true && p.SetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0)
            .Where(p => !typeof(Delegate).IsAssignableFrom(p.PropertyType))
            .Select(p => ((Func<object, object?>)p.GetValue, (Action<object, object?>)p.SetValue));
        var fields = type.GetFields(flags)
            .Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType))
            .Select(f => ((Func<object, object?>)f.GetValue, (Action<object, object?>)f.SetValue));
        return properties.Concat(fields).ToArray();
    }

    private static Type? GenericCollection(Type type) => type.GetInterfaces()
        .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));

    private static bool IsImmutable(Type type) =>
        type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
        type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) ||
        type == typeof(DateOnly) || type == typeof(TimeOnly) || type == typeof(Guid) ||
        Nullable.GetUnderlyingType(type) is { } inner && IsImmutable(inner);
}
