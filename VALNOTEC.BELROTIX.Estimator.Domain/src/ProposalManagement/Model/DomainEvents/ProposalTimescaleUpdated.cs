/*
 * Domain event carrying a proposal and its timescale as an unvalidated string; neither is
 * null-checked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalTimescaleUpdated : DomainEvent
    {
        public ProposalTimescaleUpdated(Proposal proposal, string timescale) {
            this.Proposal = proposal;
            this.Timescale = timescale;
        }

        public Proposal Proposal { get; private set; }
        public string Timescale { get; private set; }
    }
}
