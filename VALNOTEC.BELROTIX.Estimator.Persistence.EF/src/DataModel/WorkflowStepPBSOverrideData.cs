/*
 * Pairs one breakdown structure with one workflow step and holds its own optional due date and
 * associated users, kept apart from the DueDate and users stored on WorkflowStepData.
 */
using System;
using System.Collections.Generic;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowStepPBSOverrideData
	{
		public Guid Id { get; set; }
		public Guid SourceId { get; set; }
		public Guid StepId { get; set; }
        public DateTime? DueDate { get; set; }

        //Details
        public ProposalBreakdownStructureData Source { get; set; }
        public WorkflowStepData Step { get; set; }
		public ICollection<WorkflowPBSAssociatedUserOverrideData> WorkflowPBSOverrideAssociatedUsers { get; set; }
	}
}
