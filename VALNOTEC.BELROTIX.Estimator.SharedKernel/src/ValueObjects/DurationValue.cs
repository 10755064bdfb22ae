/*
 * Wraps an int of at least 1 as a value object that converts implicitly to and from int, with
 * ToAnnual dividing by twelve and rounding up.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class DurationValue : ValueObject<DurationValue>
    {
        public DurationValue(int value)
        {
            if (value < 1)
                throw new IndexOutOfRangeException("value");
            Value = value;
        }

        public int Value { get; private set; }

        public static DurationValue ToAnnual(DurationValue value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            // Taking the floor and adding one for any remainder is ceiling division: 14 gives 1 +
            // 1 = 2, 12 gives 1, and 1 gives 1, so the result always passes the constructor's
            // check.
            return new DurationValue((int)Math.Floor((int)value / 12d) + ((int)value % 12 > 0 ? 1 : 0));
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public static implicit operator int(DurationValue value)
        {
            return value.Value;
        }
        public static implicit operator DurationValue(int value)
        {
            return new DurationValue(value);
        }
    }
}
