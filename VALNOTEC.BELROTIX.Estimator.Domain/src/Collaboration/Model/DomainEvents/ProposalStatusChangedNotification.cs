using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when the status of a proposal changes; it carries the general info that
	/// holds the new status.
	/// </summary>
	public sealed class ProposalStatusChangedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalStatusChangedNotification(ProposalGeneralInfo generalInfo, Notification notification, ProposalEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal)
		{
			GeneralInfo = generalInfo;
		}

		public ProposalGeneralInfo GeneralInfo { get; private set; }
	}
}
