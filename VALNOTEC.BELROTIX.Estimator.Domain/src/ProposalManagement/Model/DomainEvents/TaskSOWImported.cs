/*
 * Domain event raised with a task SOW that came from an import, distinct in type from the created
 * event.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskSOWImported : DomainEvent
    {
        public TaskSOWImported(TaskSOW taskSOW)
        {
            this.TaskSOW = taskSOW;
        }

        public TaskSOW TaskSOW { get; private set; }
    }
}
