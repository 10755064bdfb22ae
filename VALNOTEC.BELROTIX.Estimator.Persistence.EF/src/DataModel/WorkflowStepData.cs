/*
 * Describes one step of a workflow: name, description, integer position, an auto-lock flag, an
 * optional due date and a last-step flag. It collects the breakdown structures and tasks currently
 * at this step, their per-item overrides, and the users associated with the step.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowStepData
	{
		public Guid Id { get; set; }
		public Guid WorkflowId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int Position { get; set; }
		public bool AutoLock { get; set; }
		public DateTime? DueDate { get; set; }
		/// <summary>
		/// IsLastStep is stored on each step and is not derived from Position.
		/// </summary>
		public bool IsLastStep { get; set; }
		public ICollection<WorkflowStepPBSAssignmentData> WorkflowPBSAssignments { get; set; }
		public ICollection<WorkflowStepTaskAssignmentData> WorkflowTaskAssignments { get; set; }
        public ICollection<WorkflowStepPBSOverrideData> WorkflowPBSOverrides { get; set; }
        public ICollection<WorkflowStepTaskOverrideData> WorkflowTaskOverrides { get; set; }
        public ICollection<WorkflowStepAssociatedUserData> WorkflowStepAssociatedUsers { get; set; }
        public WorkflowData Workflow {get;set;}
	}
}
