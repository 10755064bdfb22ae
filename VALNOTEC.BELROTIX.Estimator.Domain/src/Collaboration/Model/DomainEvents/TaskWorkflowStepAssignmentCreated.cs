/*
 * Proposal-scoped Task event with no members of its own. The task, user name, event info and
 * proposal go unchanged to ProposalCollaborationEvent.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskWorkflowStepAssignmentCreated : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskWorkflowStepAssignmentCreated(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			
		}
	}
}
