/*
 * Event for a renamed workflow step on a proposal; neither the step nor its old or new name is
 * stored, only the base data.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class WorkflowStepRenamed : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public WorkflowStepRenamed(Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
		}
	}
}
