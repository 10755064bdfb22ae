/*
 * Holds a days-per-week figure that must lie between 5 and 7 inclusive. It converts implicitly to
 * and from double.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    using Specifications;

    public sealed class DaysPerWeek : ValueObject<DaysPerWeek>
    {
        public DaysPerWeek(double value)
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
                CommonPropertySpecifications.GetFloatingPointValueIsWithinValidRangeSpecification(5.0, 7.0);

            // The range check is negated, so values like 4.5, 7.1 or NaN throw
            // ArgumentOutOfRangeException.
            if (specification.Not().IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException($"Days Per Week is out of range (Valid range: [5 - 7]).");
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
            => new List<object> { Value };

        public static implicit operator double(DaysPerWeek value)
            => value.Value;

        /// <summary>
        /// The implicit conversion validates too: assigning 8.0 throws.
        /// </summary>
        public static implicit operator DaysPerWeek(double value)
            => new DaysPerWeek(value);
    }
}
