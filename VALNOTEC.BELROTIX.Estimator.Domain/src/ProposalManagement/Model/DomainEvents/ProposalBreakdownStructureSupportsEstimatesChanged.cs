/*
 * Domain event for a change in whether a ProposalBreakdownStructure supports estimates. It carries
 * only the structure, not the old or new setting.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureSupportsEstimatesChanged : DomainEvent
    {
        public ProposalBreakdownStructureSupportsEstimatesChanged(ProposalBreakdownStructure pbs)
        {
            PBS = pbs;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
