/*
 * True when the given end date is at or after a start date fixed at construction.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

    public class PeriodEndDateIsLaterThanOrEqualToStartDate : CompositePropertySpecification<DateTime>
    {
        private DateTime startDate;

        public PeriodEndDateIsLaterThanOrEqualToStartDate(DateTime startDate)
        {
            this.startDate = startDate;
        }

        /// <summary>
        /// Equal dates pass, so a one-instant period is valid.
        /// </summary>
        public override bool IsSatisfiedBy(DateTime endDate) => endDate >= this.startDate;
    }
}
