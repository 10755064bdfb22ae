/*
 * Domain event named for an overridden task step assignment, holding the assignment, the id of the
 * step it left and a comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class TaskWorkflowStepAssignmentOverriden : DomainEvent
    {
        public TaskWorkflowStepAssignmentOverriden(WorkflowStepAssignment assignment, EntityId previousStep, StandardText comment)
        {
            // Nothing is validated here, so each property simply holds whatever was passed in.
            Assignment = assignment;
            PreviousStep = previousStep;
            Comment = comment;
        }

        public WorkflowStepAssignment Assignment { get; }
        public EntityId PreviousStep { get; }
        public StandardText Comment { get; }
    }
}
