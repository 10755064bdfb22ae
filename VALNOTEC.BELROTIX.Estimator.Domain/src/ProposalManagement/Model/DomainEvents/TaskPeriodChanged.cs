/*
 * Domain event for a change in a task's period, capturing both the previous and the current
 * period.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskPeriodChanged : DomainEvent
    {
        public TaskPeriodChanged(Task task, Period previous, Period current)
        {
            this.Task = task;
            this.Previous = previous;
            this.Current = current;
        }

        public Task Task { get; private set; }
        /// <summary>
        /// Unlike Task, Previous and Current have public setters, so any code holding the event can
        /// overwrite them after construction.
        /// </summary>
        public Period Previous { get; set; }
        public Period Current { get; set; }
    }
}
