/*
 * Domain event pairing a proposal with the source proposal it was copied from; neither reference
 * is null-checked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalCopied : DomainEvent
    {
        public ProposalCopied(Proposal source, Proposal proposal) {
            this.Proposal = proposal;
            this.Source = source;
        }

        public Proposal Proposal { get; private set; }
        public Proposal Source { get; private set; }
    }
}
