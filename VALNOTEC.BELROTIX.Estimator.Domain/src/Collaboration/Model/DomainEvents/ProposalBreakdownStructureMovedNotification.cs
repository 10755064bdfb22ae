/*
 * Concrete NotificationEvent typed to ProposalBreakdownStructureEventInfo. It passes its arguments
 * straight to the base, so only the base's notification and event-info null checks apply.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalBreakdownStructureMovedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureMovedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
