using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task's workflow step is rejected.
	/// </summary>
	public sealed class TaskWorkflowStepAssignmentRejectedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskWorkflowStepAssignmentRejectedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
