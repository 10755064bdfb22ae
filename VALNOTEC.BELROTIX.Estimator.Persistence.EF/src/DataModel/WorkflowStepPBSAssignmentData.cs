/*
 * Records which workflow step a breakdown structure is currently at; SourceId names the structure
 * and CurrentStepId names the step.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowStepPBSAssignmentData
	{
		public Guid Id { get; set; }
		public Guid SourceId { get; set; }
		public Guid CurrentStepId { get; set; }

        //Details
		public ProposalBreakdownStructureData Source { get; set; }
		public WorkflowStepData CurrentStep { get; set; }
	}
}
