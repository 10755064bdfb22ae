/*
 * True when the given start date is at or before an end date fixed at construction.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

    public class PeriodStartDateIsEarlierThanOrEqualToEndDate : CompositePropertySpecification<DateTime>
    {
        private DateTime endDate;

        public PeriodStartDateIsEarlierThanOrEqualToEndDate(DateTime endDate)
        {
            this.endDate = endDate;
        }

        /// <summary>
        /// Equal dates pass.
        /// </summary>
        public override bool IsSatisfiedBy(DateTime startDate) => startDate <= this.endDate;
    }
}
