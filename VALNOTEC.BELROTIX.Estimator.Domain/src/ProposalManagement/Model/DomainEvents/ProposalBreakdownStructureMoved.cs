/*
 * Domain event for a moved ProposalBreakdownStructure. It carries the moved structure and its new
 * Parent, and both references are stored unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureMoved : DomainEvent
    {
        public ProposalBreakdownStructureMoved(ProposalBreakdownStructure pbs, ProposalBreakdownStructure parent)
        {
            PBS = pbs;
            Parent = parent;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
        public ProposalBreakdownStructure Parent { get; private set; }
    }
}
