/*
 * Batch deletion event for LocalResourceCustomField items. The deleted array goes to the
 * MultipleDeletedEvent base class, and this class adds the proposal EntityId passed alongside it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleCustomResourceFieldDeleted : MultipleDeletedEvent<LocalResourceCustomField>
    {
        public MultipleCustomResourceFieldDeleted(EntityId proposal, LocalResourceCustomField[] deletedItems)
            : base(deletedItems)
        {
            Proposal = proposal;
        }

        public EntityId Proposal { get; private set; }
    }
}
