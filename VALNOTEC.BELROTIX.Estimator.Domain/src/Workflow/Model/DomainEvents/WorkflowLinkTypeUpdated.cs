/*
 * Event raised when a workflow's link type changes: Workflow carries the new type and Previous the
 * old one, which OnWorkflowLinkTypeUpdated compares to decide what to delete and create.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class WorkflowLinkTypeUpdated : DomainEvent
    {
        public WorkflowLinkTypeUpdated(Workflow workflow, WorkflowLinkType previous)
        {
            Workflow = workflow;
            Previous = previous;
        }

        public Workflow Workflow { get; }
        public WorkflowLinkType Previous { get; }
    }
}
