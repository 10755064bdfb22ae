/*
 * Another NotificationEvent over ProposalBreakdownStructureEventInfo with no members of its own.
 * The notification and event info must be non-null, while the proposal may be null.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalBreakdownStructureRenamedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public ProposalBreakdownStructureRenamedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
