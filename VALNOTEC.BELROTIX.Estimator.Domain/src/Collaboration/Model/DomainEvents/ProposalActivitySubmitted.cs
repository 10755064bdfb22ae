/*
 * Event marking a proposal as submitted; no extra data beyond the proposal, user and event info,
 * with the proposal passed as both subject and last base argument.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivitySubmitted : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivitySubmitted(Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
		}
	}
}
