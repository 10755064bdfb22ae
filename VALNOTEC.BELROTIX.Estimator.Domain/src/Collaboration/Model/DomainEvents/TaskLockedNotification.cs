using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task is locked.
	/// </summary>
	public sealed class TaskLockedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskLockedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
