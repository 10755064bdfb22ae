using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a comment is made on a task.
	/// </summary>
	public sealed class TaskCommentCreatedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskCommentCreatedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal, Task task)
			: base(notification, eventInfo, proposal)
		{
			Task = task;
		}

		public Task Task { get; private set; }
	}
}
