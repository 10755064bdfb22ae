using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    /// <summary>
    /// Base for value objects: two instances are equal when their attributes are equal, in order.
    /// </summary>
    public abstract class ValueObject<T> : IEquatable<T> where T : ValueObject<T>
    {
        protected abstract IEnumerable<object> GetValueObjectAttributes();

        public virtual bool Equals(T other)
        {
            if (other is null)
                return false;

            return ReferenceEquals(this, other)
                || GetValueObjectAttributes().SequenceEqual(other.GetValueObjectAttributes());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as T);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();

            foreach (var attribute in GetValueObjectAttributes())
                hash.Add(attribute);

            return hash.ToHashCode();
        }

        public static bool operator ==(ValueObject<T> x, ValueObject<T> y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return x.Equals(y as T);
        }

        public static bool operator !=(ValueObject<T> x, ValueObject<T> y)
        {
            return !(x == y);
        }
    }
}
