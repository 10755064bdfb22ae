/*
 * Domain event carrying a proposal and its date type as a plain string, stored without validation
 * or null checks.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalDateTypeUpdated : DomainEvent
    {
        public ProposalDateTypeUpdated(Proposal proposal, string dateType) {
            this.Proposal = proposal;
            this.DateType = dateType;
        }

        public Proposal Proposal { get; private set; }
        public string DateType { get; private set; }
    }
}
