/*
 * Domain event named for an overridden PBS step assignment, holding the assignment, the id of the
 * step it left and a comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class PBSWorkflowStepAssignmentOverriden : DomainEvent
    {
        public PBSWorkflowStepAssignmentOverriden(WorkflowStepAssignment assignment, EntityId previousStep, StandardText comment)
        {
            // No argument is checked, so any of the three properties may be null if null is
            // passed.
            Assignment = assignment;
            PreviousStep = previousStep;
            Comment = comment;
        }

        public WorkflowStepAssignment Assignment { get; }
        public EntityId PreviousStep { get; }
        public StandardText Comment { get; }
    }
}
