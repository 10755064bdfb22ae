using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	/// <summary>
	/// Notification raised when a breakdown structure item's workflow step is advanced.
	/// </summary>
	public sealed class PBSWorkflowStepAssignmentAdvancedNotification : NotificationEvent<ProposalBreakdownStructureEventInfo>
	{
		public PBSWorkflowStepAssignmentAdvancedNotification(Notification notification, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal)
			: base(notification, eventInfo, proposal) { }
	}
}
