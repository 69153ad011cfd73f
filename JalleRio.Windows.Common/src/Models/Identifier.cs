using System;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A string-valued identifier that compares by value: two identifiers are equal when they are
    /// of the same kind and carry the same string.
    /// </summary>
    public abstract class Identifier : IEquatable<Identifier>
    {
        protected Identifier(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static bool operator ==(Identifier a, Identifier b)
        {
            if (ReferenceEquals(a, b))
                return true;

            return !ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.GetType() == b.GetType() &&
                   string.Equals(a.Value, b.Value, StringComparison.Ordinal);
        }

        public static bool operator !=(Identifier a, Identifier b)
        {
            return !(a == b);
        }

        public bool Equals(Identifier other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return this == obj as Identifier;
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
