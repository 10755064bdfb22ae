using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a reply is added to a comment on a breakdown structure item; it
	/// carries the author of the comment replied to.
	/// </summary>
	public sealed class ProposalBreakdownStructureReplyAddedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureReplyAddedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal, ProposalBreakdownStructure pbs, Collaborator commentCollaborator)
			: base(notification, eventInfo, proposal)
		{
			PBS = pbs;
			CommentCollaborator = commentCollaborator;
		}

		public ProposalBreakdownStructure PBS { get; private set; }

		public Collaborator CommentCollaborator { get; private set; }
	}
}
