using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a reply is added to a comment on a proposal; it carries the author
	/// of the comment replied to.
	/// </summary>
	public sealed class ProposalReplyAddedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalReplyAddedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal, Collaborator commentCollaborator)
			: base(notification, eventInfo, proposal)
		{
			CommentCollaborator = commentCollaborator;
		}

		public Collaborator CommentCollaborator { get; private set; }
	}
}
