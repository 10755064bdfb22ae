/*
 * System-feed counterpart of the proposal copy event: the new proposal is the subject under
 * SystemEventInfo, and the source proposal is kept in FromProposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class SystemActivityProposalCopied : CollaborationEvent<Proposal, SystemEventInfo>
	{
		public SystemActivityProposalCopied(Proposal fromProposal, Proposal proposal, StandardName userName, SystemEventInfo eventInfo)
			: base(proposal, userName, eventInfo)
		{
			// Stored without a null check.
			FromProposal = fromProposal;
		}

		public Proposal FromProposal { get; private set; }
	}
}
