/*
 * Event noting that a proposal was last updated in a general way; it has no fields and passes the
 * proposal as both subject and last base argument.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalGenericLastUpdated : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalGenericLastUpdated(Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
		}
	}
}
