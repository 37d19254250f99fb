using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using CloneExtensions;

namespace Shared.Util
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A deep copy of <paramref name="source"/> as a <typeparamref name="T"/> (usable as a method group, e.g.
        /// <c>.Select(ObjectExtensions.Clone&lt;OfflineShipmentModel&gt;)</c>): the copy itself when the source is a
        /// <typeparamref name="T"/>, else a <typeparamref name="T"/> made from the copy by its constructor that
        /// takes the source's type (e.g. <c>OfflineShipmentModel(OfflineShipment)</c>).
        /// </summary>
        /// <exception cref="InvalidCastException"><typeparamref name="T"/> has no such constructor.</exception>
        public static T Clone<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] T>(object source)
        {
            ArgumentNullException.ThrowIfNull(source);
            object copy = source.GetClone();
            if (copy is T result)
            {
                return result;
            }

            ConstructorInfo constructor = typeof(T).GetConstructor([source.GetType()])
                ?? throw new InvalidCastException($"Cannot make a {typeof(T).Name} from a {source.GetType().Name}.");
            return (T)constructor.Invoke([copy]);
        }
    }
}
