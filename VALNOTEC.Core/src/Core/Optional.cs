using System;
using System.Collections.Generic;

namespace VALNOTEC.Core
{
    /// <summary>
    /// default(Optional&lt;T&gt;) is the empty state: hasValue is false and value is default(T).
    /// </summary>
    [Serializable]
    public struct Optional<T> : IEquatable<Optional<T>>
    {
        internal bool hasValue;

        internal T value;

        public Optional(T value)
            : this(value, true)
        {
        }

        public Optional(T value, bool hasValue)
        {
            this.value = value;
            this.hasValue = hasValue;
        }

        public bool HasValue { get { return hasValue; } }

        public T Value
        {
            get
            {
                if (!hasValue)
                    throw new InvalidOperationException("Value is undefined.");

                return value;
            }
        }

        /// <summary>
        /// Returns the stored field even when empty; for default(Optional&lt;T&gt;) that is
        /// default(T).
        /// </summary>
        public T GetValueOrDefault()
        {
            return value;
        }

        public T GetValueOrDefault(T defaultValue)
        {
            return hasValue ? value : defaultValue;
        }

        public Optional<TOutput> Convert<TOutput>()
        {
            // The cast goes through object, so it unboxes or casts the reference and throws
            // InvalidCastException if the types don't match; an empty source still converts its
            // default value.
            return new Optional<TOutput>((TOutput)(object)value, hasValue);
        }

        public override string ToString()
        {
            // An empty Optional yields null rather than an empty string.
            return hasValue && value != null ? value.ToString() : null;
        }

        public override int GetHashCode()
        {
            // Every empty Optional hashes to 0, which keeps the hash consistent with Equals, where
            // all empty instances are equal.
            return hasValue ? HashHelper.GetHashCode(value) : 0;
        }

        public override bool Equals(object obj)
        {
            // Null, the Null marker and DBNull all count as "no value", so they equal only an
            // empty Optional.
            if (obj == null || obj == (object)Null.Value || obj == DBNull.Value)
                return !hasValue;

            if (obj is Optional<T>)
                return Equals((Optional<T>)obj);

            // A plain T is wrapped as present and compared by value; a null T reference never
            // reaches here because the null check above catches it first.
            return obj is T && Equals((Optional<T>)(T)obj);
        }

        public bool Equals(Optional<T> other)
        {
            if (hasValue)
                return other.hasValue && EqualityComparer<T>.Default.Equals(value, other.value);

            return !other.hasValue;
        }

        public static bool operator ==(Optional<T> x, Optional<T> y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Optional<T> x, Optional<T> y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// Lets an Optional be tested directly in conditions: true means present, even if the
        /// stored value is null or zero.
        /// </summary>
        public static implicit operator bool(Optional<T> value)
        {
            return value.HasValue;
        }

        /// This is an implicit conversion of the input paramete to Optional
        public static implicit operator Optional<T>(T value)
        {
            return new Optional<T>(value);
        }

        /// This is an explicit conversion of the input parameter to T
        public static explicit operator T(Optional<T> value)
        {
            return value.Value;
        }

        /// This is an implicit conversion of the input parameter to a default Optional
        public static implicit operator Optional<T>(Null value)
        {
            return default(Optional<T>);
        }

        /// This is an implicit conversion of the input parameter to a default Optional
        public static implicit operator Optional<T>(Missing value)
        {
            return default(Optional<T>);
        }

        /// This is an implicit conversion of the input parameter to a default Optional
        public static implicit operator Optional<T>(DBNull value)
        {
            return default(Optional<T>);
        }
    }
}
