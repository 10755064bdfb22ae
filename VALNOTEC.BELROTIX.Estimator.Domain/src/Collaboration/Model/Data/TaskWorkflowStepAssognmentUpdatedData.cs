/*
 * Abstract base for the advanced, overridden and rejected assignment payloads, holding the
 * previous step, the current step and a comment string.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public abstract class TaskWorkflowStepAssognmentUpdatedData : TaskData
    {
        public string PreviousStep { get; set; }

        public string CurrentStep { get; set; }

        public string Comment { get; set; }
    }    
}
