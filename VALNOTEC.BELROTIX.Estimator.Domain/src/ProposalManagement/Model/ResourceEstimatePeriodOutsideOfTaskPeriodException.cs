/*
 * Exception for a resource estimate whose period lies outside its task's period; both periods and
 * the estimate are required and kept for the handler, and the message is fixed text.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceEstimatePeriodOutsideOfTaskPeriodException : ResourceEstimateDurationException
    {
        /// <summary>
        /// The estimate is checked by the base constructor before either period is checked.
        /// </summary>
        public ResourceEstimatePeriodOutsideOfTaskPeriodException(ResourceEstimate estimate, Period period, Period taskPeriod)
            : base(estimate)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }
            if (taskPeriod == null)
            {
                throw new ArgumentNullException(nameof(taskPeriod));
            }

            Period = period;
            TaskPeriod = taskPeriod;
        }

        public Period Period { get; private set; }

        public Period TaskPeriod { get; private set; }

        protected override string GetMessage()
        {
            return $"Period is outside of Task.";
        }
    }
}
