/*
 * Wraps an int of at least 1 as a value object with implicit conversions both ways, so a plain int
 * is validated whenever it is converted in.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class DurationConstraint : ValueObject<DurationConstraint>
    {
        public DurationConstraint(int value)
        {
            // Zero or a negative throws ArgumentException, including when the value arrives
            // through the implicit conversion from int.
            if (value < 1)
                throw new ArgumentException("value");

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

        public static implicit operator int(DurationConstraint value)
        {
            return value.Value;
        }
        public static implicit operator DurationConstraint(int value)
        {
            return new DurationConstraint(value);
        }
    }
}
