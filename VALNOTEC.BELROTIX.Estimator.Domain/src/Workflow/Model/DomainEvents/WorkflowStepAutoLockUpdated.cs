/*
 * Domain event for a change to a workflow step's auto-lock setting, holding the step and the
 * previous boolean value as given.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class WorkflowStepAutoLockUpdated : DomainEvent
    {
        public WorkflowStepAutoLockUpdated(WorkflowStep workflowStep, bool previous)
        {
            this.WorkflowStep = workflowStep;
            Previous = previous;
        }

        public WorkflowStep WorkflowStep { get; }
        public bool Previous { get; }
    }
}
