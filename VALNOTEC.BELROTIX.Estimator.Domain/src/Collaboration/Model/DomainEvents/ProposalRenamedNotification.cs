using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a proposal is renamed.
	/// </summary>
	public sealed class ProposalRenamedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalRenamedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
