/*
 * Domain event named for an advanced PBS step assignment, carrying the assignment, the id of the
 * prior step and a comment, all stored as given.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class PBSWorkflowStepAssignmentAdvanced : DomainEvent
    {
        public PBSWorkflowStepAssignmentAdvanced(WorkflowStepAssignment assignment, EntityId previousStep, StandardText comment)
        {
            Assignment = assignment;
            // Only the id of the earlier step is kept, not the step object, and no argument is
            // checked for null.
            PreviousStep = previousStep;
            Comment = comment;
        }

        public WorkflowStepAssignment Assignment { get; }
        public EntityId PreviousStep { get; }
        public StandardText Comment { get; }
    }
}
