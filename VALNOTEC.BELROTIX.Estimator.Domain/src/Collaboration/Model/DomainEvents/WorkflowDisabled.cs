/*
 * Event marking that a proposal's workflow was disabled; no extra data, with the proposal given as
 * both subject and last base argument.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class WorkflowDisabled : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public WorkflowDisabled(Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
		}
	}
}
