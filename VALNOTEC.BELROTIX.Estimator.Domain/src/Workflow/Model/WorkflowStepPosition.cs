namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    /// <summary>
    /// Step positions are numbered from 1; the last step's position equals the step count.
    /// </summary>
    public static class WorkflowStepPosition
    {
        public const int First = 1;
    }
}
