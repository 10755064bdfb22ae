/*
 * Event raised when a workflow step's due date changes, holding the step and the earlier due date,
 * which is nullable and so may be absent.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowStepDueDateUpdated : DomainEvent
	{
		public WorkflowStepDueDateUpdated(WorkflowStep workflowStep, DateTime? previous)
		{
			WorkflowStep = workflowStep;
			Previous = previous;
		}

		public WorkflowStep WorkflowStep { get; }
		public DateTime? Previous { get; }
	}
}
