/*
 * Domain event raised with a newly created task, exposed through one property assigned by the
 * constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskCreated : DomainEvent
    {
        public TaskCreated(Task task)
        {
            this.Task = task;
        }

        public Task Task { get; private set; }
    }
}
