/*
 * Ties one user to a task step override through StepOverrideId and UserId.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowTaskAssociatedUserOverrideData
	{
		public Guid StepOverrideId { get; set; }
		public Guid UserId { get; set; }
		public WorkflowStepTaskOverrideData StepOverride { get; set; }
		public UserData User { get; set; }
	}
}
