/*
 * Domain event raised with a single imported task; TasksImported groups several of these into one
 * batch event.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;



namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskImported : DomainEvent
    {
        public TaskImported(Task task)
        {
            this.Task = task;
        }

        public Task Task { get; private set; }
    }
}
