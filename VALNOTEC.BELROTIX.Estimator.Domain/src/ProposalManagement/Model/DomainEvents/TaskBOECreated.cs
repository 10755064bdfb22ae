/*
 * Domain event raised with a newly created task BOE, exposed through a single property set only by
 * the constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskBOECreated : DomainEvent
    {
        public TaskBOECreated(TaskBOE taskBOE)
        {
            this.TaskBOE = taskBOE;
        }

        public TaskBOE TaskBOE { get; private set; }
    }
}
