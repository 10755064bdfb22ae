/*
 * Event marking a proposal as restored; it holds nothing beyond the base data, with the proposal
 * as both subject and last base argument.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityRestored : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityRestored(Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
		}
	}
}
