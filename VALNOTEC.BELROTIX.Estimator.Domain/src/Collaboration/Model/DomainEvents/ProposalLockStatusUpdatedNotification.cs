using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a proposal is locked or unlocked.
	/// </summary>
	public sealed class ProposalLockStatusUpdatedNotification : NotificationEvent<ProposalEventInfo>
	{
		public ProposalLockStatusUpdatedNotification(Notification notification, ProposalEventInfo eventInfo, Proposal proposal, bool isLocked)
			: base(notification, eventInfo, proposal)
		{
			IsLocked = isLocked;
		}

		public bool IsLocked { get; private set; }
	}
}
