/*
 * Event raised when a workflow step's description changes, keeping the step and its prior
 * StandardText so handlers can see both the old and current value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowStepDescriptionUpdated : DomainEvent
	{
		public WorkflowStepDescriptionUpdated(WorkflowStep workflowStep, StandardText previous)
		{
			WorkflowStep = workflowStep;
			Previous = previous;
		}

		public WorkflowStep WorkflowStep { get; }
		public StandardText Previous { get; }
	}
}
