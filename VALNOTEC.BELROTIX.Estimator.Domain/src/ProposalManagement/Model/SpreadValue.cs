/*
 * Immutable pair of a non-negative position and a double value; Update returns a copy with a new
 * value at the same position.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class SpreadValue : ValueObject<SpreadValue>
    {
        #region Constructors

        public SpreadValue(int position, double value)
        {
            // Position 0 is allowed and -1 throws; the value itself has no range check, so
            // negative or NaN values pass.
            if (position < 0)
            {
                throw new ArgumentException(nameof(position));
            }

            Position = position;
            Value = value;
        }

        #endregion

        #region Properties

        public int Position { get; private set; }

        public double Value { get; private set; }

        #endregion

        #region Update Methods

        public SpreadValue Update(double value)
        {
            return new SpreadValue(Position, value);
        }

        #endregion

        #region Comparison

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            // Both position and value feed the attribute list, so the same value at positions 2
            // and 3 gives different lists.
            return new List<object>
            {
                Position,
                Value
            };
        }

        #endregion
    }
}
