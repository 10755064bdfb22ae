/*
 * Converts between a dated Period and a relative Duration measured against a constraint period.
 * The unit is months or days, according to the DateType. Both directions throw
 * ArgumentOutOfRangeException when the period falls outside the constraint.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DurationConverterService : IDurationConverterService
    {
        public Duration ConvertFrom(Period period, Period constraintPeriod)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }
            else if (constraintPeriod == null)
            {
                throw new ArgumentNullException(nameof(constraintPeriod));
            }
            else if (constraintPeriod.Contains(period) == false)
            {
                throw new ArgumentOutOfRangeException("Period must be within constraint range.");
            }

            var value = period.GetDuration();
            // For month periods, the offset counts calendar months between the two start months
            // and ignores days. A constraint starting in month 11 of year Y with a period starting
            // in month 2 of Y+1 gives 12 + 2 - 11 = 3. Otherwise the offset is the whole days
            // between the two starts, truncated.
            var offset = (int)(period.DateType == TimeUnit.Months ? (period.StartDate.Year - constraintPeriod.StartDate.Year) * 12 + period.StartDate.Month - constraintPeriod.StartDate.Month : (period.StartDate - constraintPeriod.StartDate).TotalDays);
            var durationConstraint = new DurationConstraint((int)constraintPeriod.GetDuration());
            return new Duration(value, offset, durationConstraint);
        }

        public Period ConvertFrom(Duration duration, Period constraintPeriod)
        {
            if (duration == null)
            {
                throw new ArgumentNullException(nameof(duration));
            }
            else if (constraintPeriod == null)
            {
                throw new ArgumentNullException(nameof(constraintPeriod));
            }

            var startDate = constraintPeriod.DateType == TimeUnit.Months ? constraintPeriod.StartDate.AddMonths((int)duration.Offset) : constraintPeriod.StartDate.AddDays((int)duration.Offset);
            // The end is inclusive. With offset 3 and value 4 months, the start falls three months
            // after the constraint start and the end three months after that, covering four
            // months.
            var endDate = constraintPeriod.DateType == TimeUnit.Months ? startDate.AddMonths((int)duration.Value - 1) : startDate.AddDays((int)duration.Value - 1);
            var result = new Period(startDate, endDate, constraintPeriod.DateType);
            
            if (constraintPeriod.Contains(result) == false)
            {
                throw new ArgumentOutOfRangeException("Period must be within constraint range.");
            }

            return result;
        }
    }
}
