using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a breakdown structure item's workflow step is rejected.
	/// </summary>
	public sealed class PBSWorkflowStepAssignmentRejectedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public PBSWorkflowStepAssignmentRejectedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
