using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a proposal is updated.
	/// </summary>
	public sealed class ProposalUpdatedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalUpdatedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
