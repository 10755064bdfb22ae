using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when the period of a proposal changes.
	/// </summary>
	public sealed class ProposalPeriodChangedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalPeriodChangedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
