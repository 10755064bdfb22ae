/*
 * Collaboration event over a Proposal that also keeps the ProposalName of the proposal it was
 * imported from. The other arguments go unchanged to CollaborationEvent.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class SystemActivityProposalImported : CollaborationEvent<Proposal, SystemEventInfo>
    {
        public SystemActivityProposalImported(ProposalName fromProposal, Proposal proposal, StandardName userName,
                                    SystemEventInfo eventInfo)
            : base(proposal, userName, eventInfo)
        {
            // fromProposal is not null-checked, so FromProposal may be null.
            FromProposal = fromProposal;
        }
        public ProposalName FromProposal { get; private set; }
    }
}
