using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when the duration of a proposal changes.
	/// </summary>
	public sealed class ProposalDurationChangedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalDurationChangedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
