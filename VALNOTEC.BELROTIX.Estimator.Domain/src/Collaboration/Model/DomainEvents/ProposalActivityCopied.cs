/*
 * Event for a proposal created by copying another; the new proposal goes to the base and the
 * source proposal is kept in FromProposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityCopied : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityCopied(Proposal fromProposal, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Stored without a null check, so FromProposal holds whatever the caller passed,
			// including null.
			FromProposal = fromProposal;
		}

		public Proposal FromProposal { get; private set; }
	}
}
