/*
 * Ties one user to a breakdown-structure step override through StepOverrideId and UserId.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowPBSAssociatedUserOverrideData
	{
		public Guid StepOverrideId { get; set; }
		public Guid UserId { get; set; }
		public WorkflowStepPBSOverrideData StepOverride { get; set; }
		public UserData User { get; set; }
	}
}
