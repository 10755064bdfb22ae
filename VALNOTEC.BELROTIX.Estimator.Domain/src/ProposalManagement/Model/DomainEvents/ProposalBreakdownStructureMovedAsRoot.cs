/*
 * Domain event for a ProposalBreakdownStructure moved to root level. It keeps the structure
 * object, but only the EntityId of its previous parent, not that parent object.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureMovedAsRoot : DomainEvent
    {
        public ProposalBreakdownStructureMovedAsRoot(ProposalBreakdownStructure pbs, EntityId previousParent)
        {
            PBS = pbs;
            PreviousParent = previousParent;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
        public EntityId PreviousParent { get; private set; }
    }
}
