/*
 * Wraps a value with a flag recording whether it was ever assigned, so an explicit null can be
 * told apart from no value at all. Implicit conversions in both directions let callers use it like
 * the plain type.
 */
namespace Workpapers.Next.DTOs
{
    public struct SettableValue<T>
    {
        private T _value;

        /// <summary>
        /// False for default(SettableValue&lt;T&gt;). Only the private Value setter turns it on,
        /// and nothing turns it off.
        /// </summary>
        public bool Set { get; private set; }

        public bool Unset => !Set;

        public T Value
        {
            get => _value;
            private set
            {
                Set = true;
                _value = value;
            }
        }

        /// <summary>
        /// Converting even a null reference gives Set true with a null Value, which is how a
        /// deliberate null differs from Unset.
        /// </summary>
        public static implicit operator SettableValue<T>(T property)
        {
            return new SettableValue<T> { Value = property };
        }

        /// <summary>
        /// Returns Value without checking Set, so an unset wrapper converts to default(T).
        /// </summary>
        public static implicit operator T(SettableValue<T> property)
        {
            return property.Value;
        }

        /// <summary>
        /// Uses object.Equals(Value, obj), which compares the inner value with obj: a wrapper
        /// holding 5 equals a boxed 5, and an unset wrapper of a reference type equals null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(Value, obj);
        }

        public override int GetHashCode()
        {
            // An unset wrapper hashes to -1, a set null to 0, and otherwise the value's own hash
            // is used.
            return Unset ? -1 : Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            // An unset wrapper returns UnsetString, while a set null returns null rather than
            // text.
            return Unset ? UnsetString : Value?.ToString();
        }

        /// <summary>
        /// Static and writable, so a change applies to every SettableValue of that closed type.
        /// </summary>
        public static string UnsetString = "Unset";
    }
}
