/*
 * Batch deletion event for custom task field definitions; the deleted array goes to the generic
 * base class, and this class adds a proposal identifier alongside it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleCustomTaskFieldDeleted : MultipleDeletedEvent<TaskCustomFieldDefinition>
    {
        public MultipleCustomTaskFieldDeleted(EntityId proposal, TaskCustomFieldDefinition[] deletedItems)
            : base(deletedItems)
        {
            this.Proposal = proposal;
        }

        public EntityId Proposal { get; private set; }
    }
}
