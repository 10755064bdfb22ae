/*
 * Task counterpart of the breakdown-structure step override: one task and one step, an optional
 * due date, and users linked through WorkflowTaskAssociatedUserOverrideData.
 */
using System;
using System.Collections.Generic;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowStepTaskOverrideData
	{
		public Guid Id { get; set; }
		public Guid SourceId { get; set; }
		public Guid StepId { get; set; }
        public DateTime? DueDate { get; set; }

        //Details
		public TaskData Source { get; set; }
		public WorkflowStepData Step { get; set; }
		public ICollection<WorkflowTaskAssociatedUserOverrideData> WorkflowTaskOverrideAssociatedUsers { get; set; }
	}
}
