/*
 * Proposal-scoped Task event that holds no members of its own. It only forwards its arguments to
 * the base constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskActivityWorkflowStepAssignmentRejected : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityWorkflowStepAssignmentRejected(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			
		}
	}
}
