/*
 * Event for a deleted breakdown structure, passing the structure as subject and its proposal as
 * the last base argument; it adds no fields of its own.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityPBSDeleted : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalEventInfo>
	{
		public ProposalActivityPBSDeleted(ProposalBreakdownStructure pbs, StandardName userName, ProposalEventInfo eventInfo, Proposal proposal)
			: base(pbs, userName, eventInfo, proposal)
		{
		}
	}
}
