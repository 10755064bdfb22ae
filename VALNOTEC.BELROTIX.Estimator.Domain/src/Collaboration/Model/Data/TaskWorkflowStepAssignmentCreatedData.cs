/*
 * Payload for a TaskWorkflowStepAssignmentCreated event; it holds only CurrentStep, with no
 * PreviousStep or Comment, unlike the update payloads.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskWorkflowStepAssignmentCreatedData : TaskData
    {
        public override EventType Type => EventType.TaskWorkflowStepAssignmentCreated;

        public string CurrentStep { get; set; }
    }
}
