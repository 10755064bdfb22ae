/*
 * Ties one user to one workflow step through StepId and UserId.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowStepAssociatedUserData
	{
		public Guid StepId { get; set; }
		public Guid UserId { get; set; }
		public WorkflowStepData Step { get; set; }
		public UserData User { get; set; }
	}
}
