using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task's workflow step is overridden.
	/// </summary>
	public sealed class TaskWorkflowStepAssignmentOverridenNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskWorkflowStepAssignmentOverridenNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
