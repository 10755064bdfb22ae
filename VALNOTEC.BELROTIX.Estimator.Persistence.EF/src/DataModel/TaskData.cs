/*
 * Represents a task inside a proposal breakdown structure, with its schedule figures, an optional
 * fee and a quantity. Its collections tie the task to custom field values, resource and travel
 * estimates, activity entries, workflow overrides, stored content, attachments and locks. Several
 * of those rows point back by the task's id, for example TravelEstimateData.TaskId,
 * TaskCustomFieldValueData.TaskId and TaskContentData.TaskDataId.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TaskData
	{
		public Guid Id { get; set; }
		public Guid ProposalBreakdownStructureId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Offset, length and constraint are plain integers; TravelEstimateData repeats the same
		/// three fields for each estimate.
		/// </summary>
		public int DurationOffset { get; set; }
		public int DurationLength { get; set; }
		public int DurationConstraint { get; set; }
        /// <summary>
        /// Fee is nullable, so a task with no fee set is distinct from one with a fee of zero.
        /// </summary>
        public double? Fee { get; set; }
		public int Quantity { get; set; }

		public ICollection<TaskCustomFieldValueData> TaskCustomFieldValues { get; set; }
		public ICollection<ResourceEstimateData> ResourceEstimates { get; set; }
		public ICollection<TravelEstimateData> TravelEstimates { get; set; }
        public ICollection<TaskActivityFeedData> Activities { get; set; }

		public ProposalBreakdownStructureData ProposalBreakdownStructure { get; set; }
		public TaskTaggableComponentData TaskTaggableComponent { get; set; }
		public WorkflowStepTaskAssignmentData WorkflowTaskAssignment { get; set; }
        public ICollection<WorkflowStepTaskOverrideData> WorkflowTaskOverrides { get; set; }

        public ICollection<TaskContentData> ContentData { get; set; }
        public ICollection<TaskAttachmentContentData> Attachments { get; set; }
		public ICollection<TaskLockObjectData> Locks { get; set; }
	}
}
