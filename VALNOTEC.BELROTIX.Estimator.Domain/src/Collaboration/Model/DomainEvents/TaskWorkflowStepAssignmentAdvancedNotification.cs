using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task's workflow step is advanced.
	/// </summary>
	public sealed class TaskWorkflowStepAssignmentAdvancedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskWorkflowStepAssignmentAdvancedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
