/*
 * Wraps a non-negative int as a value object with implicit conversions to and from int, and
 * converting a negative int in throws.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class DurationOffset : ValueObject<DurationOffset>
    {
        public DurationOffset(int value)
        {
            // Unlike the other duration wrappers, zero is accepted here; only negatives throw, and
            // they throw IndexOutOfRangeException rather than ArgumentException.
            if (value < 0)
                throw new IndexOutOfRangeException("value");

            Value = value;
        }

        public int Value { get; private set; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public static implicit operator int(DurationOffset value)
        {
            return value.Value;
        }

        public static implicit operator DurationOffset(int value)
        {
            return new DurationOffset(value);
        }
    }
}
