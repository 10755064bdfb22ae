/*
 * Batch deletion event for travel items, handing the deleted array unchanged to its generic base
 * class with no extra data.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleTravelDeleted : MultipleDeletedEvent<Travel>
    {
        public MultipleTravelDeleted(Travel[] deletedItems)
            : base(deletedItems)
        {
        }
    }
}
