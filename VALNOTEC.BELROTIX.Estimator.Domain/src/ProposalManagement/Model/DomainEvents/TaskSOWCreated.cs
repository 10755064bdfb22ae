/*
 * Domain event raised with a newly created task SOW, exposed through a single property set only by
 * the constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskSOWCreated : DomainEvent
    {
        public TaskSOWCreated(TaskSOW taskSOW)
        {
            this.TaskSOW = taskSOW;
        }

        public TaskSOW TaskSOW { get; private set; }
    }
}
