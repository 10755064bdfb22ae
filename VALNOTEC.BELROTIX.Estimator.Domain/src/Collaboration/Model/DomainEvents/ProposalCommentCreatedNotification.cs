using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a comment is made on a proposal.
	/// </summary>
	public sealed class ProposalCommentCreatedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalCommentCreatedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
