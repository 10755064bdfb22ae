/*
 * Records which workflow step a task is currently at; SourceId names the task and CurrentStepId
 * names the step.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowStepTaskAssignmentData
	{
		public Guid Id { get; set; }
		public Guid SourceId { get; set; }
		public Guid CurrentStepId { get; set; }

        //Details
		public TaskData Source { get; set; }
		public WorkflowStepData CurrentStep { get; set; }
	}
}
