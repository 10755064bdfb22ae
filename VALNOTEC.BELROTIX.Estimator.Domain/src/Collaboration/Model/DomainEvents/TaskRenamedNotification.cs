using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task is renamed.
	/// </summary>
	public sealed class TaskRenamedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskRenamedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
