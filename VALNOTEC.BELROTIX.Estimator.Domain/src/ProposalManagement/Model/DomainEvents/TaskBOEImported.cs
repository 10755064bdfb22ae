/*
 * Domain event raised with a task BOE that came from an import, distinct in type from the created
 * event.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskBOEImported : DomainEvent
    {
        public TaskBOEImported(TaskBOE taskBOE)
        {
            this.TaskBOE = taskBOE;
        }

        public TaskBOE TaskBOE { get; private set; }
    }
}
