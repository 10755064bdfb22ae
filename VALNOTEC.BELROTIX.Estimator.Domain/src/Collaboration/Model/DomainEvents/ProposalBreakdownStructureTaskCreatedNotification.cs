using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task is created under a breakdown structure item.
	/// </summary>
	public sealed class ProposalBreakdownStructureTaskCreatedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureTaskCreatedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
