/*
 * Collaboration event over a Proposal with SystemEventInfo. It only forwards its three arguments
 * to CollaborationEvent and holds no extra state.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class SystemActivityProposalSubmitted : CollaborationEvent<Proposal, SystemEventInfo>
	{
		public SystemActivityProposalSubmitted(Proposal proposal, StandardName userName,
									SystemEventInfo eventInfo)
			: base(proposal, userName, eventInfo)
		{
		}
	}
}
