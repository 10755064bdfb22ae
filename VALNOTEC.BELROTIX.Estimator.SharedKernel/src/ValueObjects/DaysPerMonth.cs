/*
 * Holds a days-per-month figure that must lie between 28 and 31 inclusive. It converts implicitly
 * to and from double.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    using Specifications;

    public sealed class DaysPerMonth : ValueObject<DaysPerMonth>
    {
        public DaysPerMonth(double value)
        {
            // Validation runs before the value is stored, so an instance never holds an
            // out-of-range value.
            Validate(value);
            Value = value;
        }

        public double Value { get; private set; }

        private void Validate(double value)
        {
            var specification =
                CommonPropertySpecifications.GetFloatingPointValueIsWithinValidRangeSpecification(28.0, 31.0);

            // The range check is negated, so values like 27.9, 31.5 or NaN throw
            // ArgumentOutOfRangeException.
            if (specification.Not().IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException($"Days Per Month is out of range (Valid range: [28 - 31]).");
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
            => new List<object> { Value };

        public static implicit operator double(DaysPerMonth value)
            => value.Value;

        /// <summary>
        /// The implicit conversion validates too: assigning 32.0 throws.
        /// </summary>
        public static implicit operator DaysPerMonth(double value)
            => new DaysPerMonth(value);
    }
}
