/*
 * Event carrying a single newly created workflow step; WorkflowStepsCreated groups several of
 * these into one batch.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowStepCreated : DomainEvent
	{
		public WorkflowStepCreated(WorkflowStep workflowStep)
		{
			WorkflowStep = workflowStep;
		}

		public WorkflowStep WorkflowStep { get; }
	}
}
