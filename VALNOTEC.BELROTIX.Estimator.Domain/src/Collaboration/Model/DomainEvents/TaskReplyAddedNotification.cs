using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a reply is added to a comment on a task; it carries the author of
	/// the comment replied to.
	/// </summary>
	public sealed class TaskReplyAddedNotification : NotificationEvent<TaskEventInfo>
	{
		public TaskReplyAddedNotification(Notification notification, TaskEventInfo eventInfo, Proposal proposal, Task task, Collaborator commentCollaborator)
			: base(notification, eventInfo, proposal)
		{
			Task = task;
			CommentCollaborator = commentCollaborator;
		}

		public Task Task { get; private set; }

		public Collaborator CommentCollaborator { get; private set; }
	}
}
