/*
 * Event for a newly created breakdown structure; unlike the proposal-level events, the structure
 * is the subject and the owning proposal is passed separately as the last base argument.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityPBSCreated : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalEventInfo>
	{
		public ProposalActivityPBSCreated(ProposalBreakdownStructure pbs, StandardName userName, ProposalEventInfo eventInfo, Proposal proposal)
			: base(pbs, userName, eventInfo, proposal)
		{
		}
	}
}
