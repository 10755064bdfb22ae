/*
 * Domain event named for a rejected task step assignment, holding the assignment, the previous
 * step id and a comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class TaskWorkflowStepAssignmentRejected : DomainEvent
    {
        public TaskWorkflowStepAssignmentRejected(WorkflowStepAssignment assignment, EntityId previousStep, StandardText comment)
        {
            // Same shape as the task advanced and overridden events; only the type distinguishes
            // the outcome.
            Assignment = assignment;
            PreviousStep = previousStep;
            Comment = comment;
        }

        public WorkflowStepAssignment Assignment { get; }
        public EntityId PreviousStep { get; }
        public StandardText Comment { get; }
    }
}
