/*
 * Event raised when a workflow step is renamed, pairing the step with its former StandardName so
 * handlers can compare it with the current name.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowStepRenamed : DomainEvent
	{
		public WorkflowStepRenamed(WorkflowStep workflowStep, StandardName previous)
		{
			WorkflowStep = workflowStep;
			Previous = previous;
		}

		public WorkflowStep WorkflowStep { get; }
		public StandardName Previous { get; }
	}
}
