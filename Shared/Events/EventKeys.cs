namespace Shared.Events
{
    public static class EventKeys
    {
        /// <summary>The key the hub sends with an event: the type's name with its type arguments, e.g. "EntityChangedEvent&lt;Document,Guid&gt;".</summary>
        public static string Of(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            string name = type.Name;
            int tick = name.IndexOf('`');
            if (tick >= 0)
            {
                name = name[..tick];
            }
            return $"{name}<{string.Join(",", type.GetGenericArguments().Select(Of))}>";
        }
    }
}
