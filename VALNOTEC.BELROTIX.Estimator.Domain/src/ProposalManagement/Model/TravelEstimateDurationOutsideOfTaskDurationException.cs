/*
 * Reports a travel estimate duration that lies outside its task's duration constraint. It keeps
 * the duration, offset and task constraint alongside the estimate so a handler can inspect them.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelEstimateDurationOutsideOfTaskDurationException : TravelEstimateDurationException
    {
        public TravelEstimateDurationOutsideOfTaskDurationException(
            TravelEstimate estimate,
            DurationValue duration,
            DurationOffset offset,
            DurationConstraint taskDuration
        ) : base(estimate)
        {
            // The base constructor runs first, so with several nulls the estimate is reported
            // before duration, then offset, then taskDuration.
            Duration = duration ?? throw new ArgumentNullException(nameof(duration));
            Offset = offset ?? throw new ArgumentNullException(nameof(offset));
            TaskDuration = taskDuration ?? throw new ArgumentNullException(nameof(taskDuration));
        }

        public DurationValue Duration { get; private set; }
        public DurationOffset Offset { get; private set; }
        public DurationConstraint TaskDuration { get; private set; }

        protected override string GetMessage()
        {
            // The interpolated string has no placeholders, so the message never includes the
            // stored values.
            return $"Duration is outside of Task";
        }
    }
}
