/*
 * Domain event for a copied task, holding the source task and the target copy; OnTaskCopied reads
 * both to carry a source lock over to the copy.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskCopied : DomainEvent
    {
        public TaskCopied(Task source, Task target)
        {
            Source = source;
            Target = target;
        }

        public Task Source { get; private set; }
        public Task Target { get; private set; }
    }
}
