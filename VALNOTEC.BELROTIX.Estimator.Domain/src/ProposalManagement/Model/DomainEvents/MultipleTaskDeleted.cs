/*
 * Batch deletion event for tasks, passing the array of deleted tasks straight to its generic base
 * class.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleTaskDeleted : MultipleDeletedEvent<Task>
    {
        public MultipleTaskDeleted(Task[] deletedItems)
            : base(deletedItems)
        {
        }
    }
}
