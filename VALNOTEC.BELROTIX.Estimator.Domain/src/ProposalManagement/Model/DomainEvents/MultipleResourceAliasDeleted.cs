/*
 * Domain event recording a batch of deleted resource aliases, handing the array to the generic
 * deleted-items base.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleResourceAliasDeleted : MultipleDeletedEvent<ResourceAlias>
    {
        public MultipleResourceAliasDeleted(ResourceAlias[] deletedItems) : base(deletedItems)
        {
        }
    }
}
