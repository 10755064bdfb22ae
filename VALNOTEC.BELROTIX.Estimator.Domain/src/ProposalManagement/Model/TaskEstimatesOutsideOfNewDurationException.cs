/*
 * Thrown when changing an existing task's duration would leave its estimates outside it. The task
 * is required and the message is fixed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskEstimatesOutsideOfNewDurationException : TaskDurationException
    {
        public TaskEstimatesOutsideOfNewDurationException(Task task) : base(task)
        {
        }

        protected override string GetReason()
        {
            return "Unable to modify the task. The existing estimates must remain within the task’s new duration.";
        }
    }
}
