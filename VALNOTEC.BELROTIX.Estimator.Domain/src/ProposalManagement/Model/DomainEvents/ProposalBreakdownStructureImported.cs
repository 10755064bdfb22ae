/*
 * Domain event for a single imported ProposalBreakdownStructure. It serves as the inner event type
 * collected by the batch import event.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureImported : DomainEvent
    {
        public ProposalBreakdownStructureImported(ProposalBreakdownStructure pbs)
        {
            PBS = pbs;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
