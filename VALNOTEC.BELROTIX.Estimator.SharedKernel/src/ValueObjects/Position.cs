/*
 * Wraps an int as an immutable value object with implicit conversions to and from int, and its
 * only validation is the less-than-zero specification from CommonPropertySpecifications.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    // Attention /!\ Objects must be IMMUTABLE
    public sealed class Position : ValueObject<Position>
    {
        public Position(int value)
        {
            // Validation runs before Value is assigned, so a rejected value throws
            // ArgumentException and no Position is ever built with it.
            Validate(value);

            Value = value;
        }

        public int Value { get; private set; }

        private void Validate(int value)
        {
            if (CommonPropertySpecifications.GetValueIsLessZeroSpecification().IsSatisfiedBy(value))
                throw new ArgumentException("Invalid position");
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Converting to int reads Value, so the instance passed in must not be null.
        /// </summary>
        public static implicit operator int(Position value)
        {
            return value.Value;
        }
        public static implicit operator Position(int value)
        {
            return new Position(value);
        }
    }
}
