/*
 * Reports a travel estimate period that is not within its task's period, and keeps both periods
 * with the estimate so a handler can compare them. The base constructor checks the estimate before
 * either period, and the message is fixed text.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelEstimatePeriodOutsideOfTaskPeriodException : TravelEstimateDurationException
    {
        public TravelEstimatePeriodOutsideOfTaskPeriodException(
            TravelEstimate estimate,
            Period period,
            Period taskPeriod
        ) : base(estimate)
        {
            Period = period ?? throw new ArgumentNullException(nameof(period));
            TaskPeriod = taskPeriod ?? throw new ArgumentNullException(nameof(taskPeriod));
        }
        public Period Period { get; private set; }
        public Period TaskPeriod { get; private set; }

        protected override string GetMessage()
        {
            return $"Period is outside of Task";
        }
    }
}
