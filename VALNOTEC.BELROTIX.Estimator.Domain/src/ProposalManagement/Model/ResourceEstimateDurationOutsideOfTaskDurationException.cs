/*
 * Exception carrying the estimate, its duration and offset, and the task's duration constraint
 * they fall outside of, so a handler can report every value; the message itself is fixed text.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceEstimateDurationOutsideOfTaskDurationException : ResourceEstimateDurationException
    {
        /// <summary>
        /// The base constructor runs first, so a null estimate is reported before any null
        /// duration, offset or task duration.
        /// </summary>
        public ResourceEstimateDurationOutsideOfTaskDurationException(ResourceEstimate estimate, DurationValue duration, DurationOffset offset, DurationConstraint taskDuration)
            : base(estimate)
        {
            if (duration == null)
            {
                throw new ArgumentNullException(nameof(duration));
            }
            if (offset == null)
            {
                throw new ArgumentNullException(nameof(offset));
            }
            if (taskDuration == null)
            {
                throw new ArgumentNullException(nameof(taskDuration));
            }

            Duration = duration;
            Offset = offset;
            TaskDuration = taskDuration;
        }

        public DurationValue Duration { get; private set; }

        public DurationOffset Offset { get; private set; }

        public DurationConstraint TaskDuration { get; private set; }

        protected override string GetMessage()
        {
            return $"Duration is outside of Task.";
        }
    }
}
