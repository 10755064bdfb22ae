/*
 * Domain event for an imported proposal. It carries the target proposal and the name of the
 * proposal the data came from.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalImported : DomainEvent
    {
        public ProposalImported(Proposal proposal, ProposalName fromProposal) {
            this.Proposal = proposal;
            this.FromProposal = fromProposal;
        }

        public Proposal Proposal { get; private set; }
        public ProposalName FromProposal { get; private set; }
    }
}
