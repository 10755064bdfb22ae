/*
 * Domain event named for the creation of a task step assignment; it carries only that assignment,
 * stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class WorkflowTaskStepAssignmentCreated : DomainEvent
    {
        public WorkflowTaskStepAssignmentCreated(WorkflowStepAssignment assignment)
        {
            Assignment = assignment;
        }

        public WorkflowStepAssignment Assignment { get; }
    }
}
