/*
 * Domain event for a deleted ProposalBreakdownStructure. It keeps the structure reference it was
 * given, so handlers see that same object.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureDeleted : DomainEvent
    {
        public ProposalBreakdownStructureDeleted(ProposalBreakdownStructure pbs)
        {
            PBS = pbs;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
