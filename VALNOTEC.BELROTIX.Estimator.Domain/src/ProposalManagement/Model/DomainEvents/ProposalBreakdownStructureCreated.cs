/*
 * Domain event for a created ProposalBreakdownStructure. It stores the structure as PBS, without
 * validation and behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureCreated : DomainEvent
    {
        public ProposalBreakdownStructureCreated(ProposalBreakdownStructure pbs)
        {
            PBS = pbs;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
