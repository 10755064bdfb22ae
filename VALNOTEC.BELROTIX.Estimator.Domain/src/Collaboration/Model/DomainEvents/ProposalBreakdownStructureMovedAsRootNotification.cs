/*
 * Notification event whose EventInfo is typed as ProposalBreakdownStructureEventInfo. It adds no
 * state and hands all three arguments to NotificationEvent, which rejects a null notification or
 * event info.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalBreakdownStructureMovedAsRootNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureMovedAsRootNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
