using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a proposal is submitted.
	/// </summary>
	public sealed class ProposalSubmittedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalSubmittedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
