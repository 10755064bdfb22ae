/*
 * Event raised after a workflow's admins change, carrying the workflow and the admin list it had
 * before, so handlers can compare the old and new admins.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;


namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowAdminsUpdated : DomainEvent
	{
		public WorkflowAdminsUpdated(Workflow workflow, IEnumerable<WorkflowAdmin> previous)
		{
			Workflow = workflow;
			Previous = previous;
		}

		public Workflow Workflow { get; }
		public IEnumerable<WorkflowAdmin> Previous { get; }
	}
}
