using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a comment is made on a breakdown structure item.
	/// </summary>
	public sealed class ProposalBreakdownStructureCommentCreatedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureCommentCreatedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal, ProposalBreakdownStructure pbs)
			: base(notification, eventInfo, proposal)
		{
			PBS = pbs;
		}

		public ProposalBreakdownStructure PBS { get; private set; }
	}
}
