/*
 * Carries the outcome of shifting one task: the task itself, its periods before and after, the
 * duration before, a status and an optional error, each fixed at construction.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results {
    public class TaskFlexShiftResult {

        public TaskFlexShiftResult(Task task, Period previousPeriod, Period currentPeriod, Duration previousDuration, WhatIfStatus status, string error = null) {
            Task = task;
            PreviousPeriod = previousPeriod;
            Period = currentPeriod;
            PreviousDuration = previousDuration;
            Status = status;
            Error = error;
        }
        public Task Task { get; private set; }

        /// <summary>
        /// Id and Name read through to the task on each access rather than being copied.
        /// </summary>
        public EntityId Id { get { return Task.Id; } }

        public string Name { get { return (string)Task.Name; } }

        public Period Period { get; private set; }

        public Period PreviousPeriod { get; private set; }

        public Duration PreviousDuration { get; private set; }

        public string Error { get; private set; }

        public bool HasError {
            get {
                return !string.IsNullOrEmpty(Error);
            }
        }

        public bool HasDurationChanged() {
            // Compares the saved duration with the task's live Duration, so later changes to the
            // task change this answer.
            return PreviousDuration != Task.Duration;
        }

        public WhatIfStatus Status { get; private set; }
    }
}
