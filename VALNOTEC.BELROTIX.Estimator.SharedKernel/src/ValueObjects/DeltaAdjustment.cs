/*
 * Wraps a signed whole-number delta as a value object. Helpers negate it or divide it by twelve,
 * and implicit conversions let it be built from an int and read back as one.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class DeltaAdjustment : ValueObject<DeltaAdjustment>
    {
        public DeltaAdjustment(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>() { Value };
        }

        public static DeltaAdjustment Negate(DeltaAdjustment value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            return new DeltaAdjustment(value.Value * -1);
        }

        /// <summary>
        /// Divides by twelve and truncates toward zero: the magnitude is floored and then the sign
        /// is put back. So 25 gives 2 and -25 gives -2, where a plain floor of -25 / 12.0 would
        /// give -3.
        /// </summary>
        public static DeltaAdjustment ToAnnual(DeltaAdjustment value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var result = (int)Math.Floor(Math.Abs(value) / 12.0);

            if (value < 0)
                result *= -1;

            return new DeltaAdjustment(result);
        }

        public static implicit operator DeltaAdjustment(int value)
        {
            return new DeltaAdjustment(value);
        }
        public static implicit operator int(DeltaAdjustment value)
        {
            return value.Value;
        }
    }
}
