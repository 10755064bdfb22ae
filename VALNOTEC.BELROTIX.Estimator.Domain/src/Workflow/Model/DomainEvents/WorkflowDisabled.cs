/*
 * Event carrying a workflow that has been disabled, for domain event handlers to react to.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowDisabled : DomainEvent
	{
		public WorkflowDisabled(Workflow workflow)
		{
			Workflow = workflow;
		}

		public Workflow Workflow { get; }
	}
}
