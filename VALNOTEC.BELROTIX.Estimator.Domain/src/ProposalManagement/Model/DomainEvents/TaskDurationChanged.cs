/*
 * Domain event for a change in a task's duration, recording the task, the duration adjustment that
 * was applied and the duration before the change; the new duration is not stored separately.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskDurationChanged : DomainEvent
    {
        public TaskDurationChanged(Task task, DurationAdjustment adjustment, Duration previous)
        {
            this.Task = task;
            this.Adjustment = adjustment;
            this.Previous = previous;
        }

        public Task Task { get; private set; }
        public DurationAdjustment Adjustment { get; private set; }
        public Duration Previous { get; private set; }
    }
}
