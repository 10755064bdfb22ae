/*
 * A value object that pairs a period with a numeric rate and a flag marking the rate as an
 * override. Its three properties are settable only inside the class, and they form the attributes
 * it hands to the ValueObject base. GetSnapshot copies them into a RateSnapshot.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Represents a rate value for a period.
    /// </summary>
    public sealed class Rate : ValueObject<Rate>
    {
        /// <summary>
        /// isOverride defaults to false, so a caller that omits it gets a plain rate that is not an
        /// override.
        /// </summary>
        public Rate(DateTime period, double value, bool isOverride = false)
        {
            Period = period;
            Value = value;
            IsOverride = isOverride;
        }

        public DateTime Period { get; private set; }

        public double Value { get; private set; }

        public bool IsOverride { get; private set; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object> { Period, Value, IsOverride };
        }

        public RateSnapshot GetSnapshot()
        {
            return new RateSnapshot
            {
                Period = Period,
                Value = Value,
                IsOverride = IsOverride
            };
        }
    }
}
