using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when the period of a task changes.
	/// </summary>
	public sealed class TaskPeriodChangedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskPeriodChangedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
