/*
 * Event for a breakdown structure brought in by import, with the structure as subject and the
 * owning proposal as the separate last base argument; no extra data.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityPBSImported : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalEventInfo>
	{
		public ProposalActivityPBSImported(ProposalBreakdownStructure pbs, StandardName userName, ProposalEventInfo eventInfo, Proposal proposal)
			: base(pbs, userName, eventInfo, proposal)
		{
		}
	}
}
