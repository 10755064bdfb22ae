/*
 * Collaboration event over a Proposal with SystemEventInfo. Its constructor forwards proposal,
 * user name and event info to CollaborationEvent unchanged and adds no state.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class SystemActivityProposalCreated : CollaborationEvent<Proposal, SystemEventInfo>
	{
		public SystemActivityProposalCreated(Proposal proposal, StandardName userName,
									SystemEventInfo eventInfo)
			: base(proposal, userName, eventInfo)
		{
			
		}
	}
}
