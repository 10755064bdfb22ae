/*
 * Holds a duration value and an offset under an upper limit, and refuses to be built when value
 * plus offset is above that limit. Every constructor path, including each Update overload, ends in
 * the three-argument constructor, so every new instance is checked against its constraint.
 * Instances are not modified; Update returns a new one.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class Duration : ValueObject<Duration>
    {
        public Duration(DurationValue value, DurationConstraint constraint) :
            this(value, (DurationOffset)0, constraint)
        {
        }

        public Duration(DurationValue value, DurationOffset offset, DurationConstraint constraint)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            if (offset == null)
                throw new ArgumentNullException(nameof(offset));

            if (constraint == null)
                throw new ArgumentNullException(nameof(constraint));

            // Example: value 10, offset 3 and constraint 12 sum to 13, which is above 12, so
            // construction throws. A sum equal to the constraint is accepted.
            if (IsOutsideConstraint(value.Value, offset.Value, constraint.Value))
                throw new ArgumentException("Value outside of constraint");

            Value = value;
            Offset = offset;
            Constraint = constraint;
        }

        public DurationConstraint Constraint { get; private set; }
        public DurationValue Value { get; private set; }
        public DurationOffset Offset { get; private set; }

        /// <summary>
        /// Builds through the two-argument constructor, so the current offset is dropped and reset
        /// to 0.
        /// </summary>
        public Duration Update(DurationValue value)
        {
            return new Duration(value, Constraint);
        }

        /// <summary>
        /// Keeps value and offset but re-runs the constraint check, so lowering the limit below
        /// value plus offset throws.
        /// </summary>
        public Duration Update(DurationConstraint constraint)
        {
            return new Duration(Value, Offset, constraint);
        }

        public Duration Update(DurationValue value, DurationOffset offset)
        {
            return new Duration(value, offset, Constraint);
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[]
            {
                Constraint,
                Offset,
                Value
            };
        }

        public override string ToString()
        {
            return $"Duration: {Value}, Offset: {Offset}, Constraint: {Constraint}";
        }

        /// <summary>
        /// The sum is computed in a checked context, so an int overflow such as int.MaxValue plus 1
        /// lands in the catch and counts as outside. Unchecked, it would wrap to a negative number
        /// that passes the comparison.
        /// </summary>
        public static bool IsOutsideConstraint(int value, int offset, int constraint)
        {
            try
            {
                checked
                {
                    return value + offset > constraint;
                }
            }
            catch
            {
                return true;
            }
        }
    }
}
