/*
 * Payload for a TaskWorkflowStepAssignmentOverriden event; PreviousStep, CurrentStep and Comment
 * come from the shared updated-assignment base.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskWorkflowStepAssignmentOverridenData : TaskWorkflowStepAssognmentUpdatedData
    {
        public override EventType Type => EventType.TaskWorkflowStepAssignmentOverriden;        
    }
}
