/*
 * Batch deletion event for ProposalBreakdownStructure items. The array goes straight to the
 * MultipleDeletedEvent base, and no members are added here.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class MultipleProposalBreakdownStructureDeleted : MultipleDeletedEvent<ProposalBreakdownStructure>
    {
        public MultipleProposalBreakdownStructureDeleted(ProposalBreakdownStructure[] deletedItems) : base(deletedItems)
        {}
    }
}
