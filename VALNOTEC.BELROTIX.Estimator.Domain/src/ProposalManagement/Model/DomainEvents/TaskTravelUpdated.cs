/*
 * Domain event raised with a task whose travel was updated; it carries only the task, not which
 * travel changed.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskTravelUpdated : DomainEvent
    {
        public TaskTravelUpdated(Task task)
        {
            this.Task = task;
        }

        public Task Task { get; private set; }
    }
}
