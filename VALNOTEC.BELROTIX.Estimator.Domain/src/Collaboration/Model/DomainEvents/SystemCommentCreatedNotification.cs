namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a comment is made on the system feed; it belongs to no proposal.
	/// </summary>
	public sealed class SystemCommentCreatedNotification : NotificationEvent<SystemEventInfo>
	{
		public SystemCommentCreatedNotification(Notification notification, SystemEventInfo eventInfo)
			: base(notification, eventInfo, null) { }
	}
}
