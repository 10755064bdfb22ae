/*
 * Batch event that wraps several WorkflowStepCreated events through BatchDomainEvent and adds a
 * proposal id and a workflow id for the batch, so handlers get one notification for the whole
 * batch.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
	public sealed class WorkflowStepsCreated : BatchDomainEvent
	{
		public WorkflowStepsCreated(IEnumerable<WorkflowStepCreated> innerEvents, EntityId proposalId, EntityId workflowId) : base(innerEvents)
		{
			ProposalId = proposalId;
			WorkflowId = workflowId;
		}

		public EntityId ProposalId { get; }

		public EntityId WorkflowId { get; }
	}
}
