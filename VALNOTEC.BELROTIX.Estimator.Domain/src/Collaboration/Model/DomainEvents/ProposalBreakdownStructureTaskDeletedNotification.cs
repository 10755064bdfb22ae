using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a task is deleted from a breakdown structure item.
	/// </summary>
	public sealed class ProposalBreakdownStructureTaskDeletedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureTaskDeletedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
