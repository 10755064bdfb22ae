/*
 * Event signalling a proposal update without details of what changed; the proposal is both subject
 * and last base argument.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityUpdated : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityUpdated(Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
		}
	}
}
