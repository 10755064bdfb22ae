using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task is unlocked.
	/// </summary>
	public sealed class TaskUnlockedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskUnlockedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
