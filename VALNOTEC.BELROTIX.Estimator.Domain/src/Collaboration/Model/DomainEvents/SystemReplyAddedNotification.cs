namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a reply is added to a comment on the system feed; it carries the
	/// author of the comment replied to.
	/// </summary>
	public sealed class SystemReplyAddedNotification : NotificationEvent<SystemEventInfo>
	{
		public SystemReplyAddedNotification(Notification notification, SystemEventInfo eventInfo, Collaborator commentCollaborator)
			: base(notification, eventInfo, null)
		{
			CommentCollaborator = commentCollaborator;
		}

		public Collaborator CommentCollaborator { get; private set; }
	}
}
