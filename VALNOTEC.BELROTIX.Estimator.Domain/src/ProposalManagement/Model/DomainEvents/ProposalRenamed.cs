/*
 * Domain event for a rename that stores the previous name.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalRenamed : DomainEvent
    {
        public ProposalRenamed(Proposal proposal, ProposalName previous) {
            this.Proposal = proposal;
            this.Previous = previous;
        }

        public Proposal Proposal { get; private set; }

        /// <summary>
        /// Read from the proposal on each access, so this reflects the name at read time rather
        /// than at event creation.
        /// </summary>
        public ProposalName Name => this.Proposal.Name;

        public ProposalName Previous { get; private set; }
    }
}
