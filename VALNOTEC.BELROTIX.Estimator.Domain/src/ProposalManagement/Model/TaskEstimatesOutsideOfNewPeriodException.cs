/*
 * Thrown when changing an existing task's dates would leave its estimates outside them. The task
 * is required and the message is fixed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskEstimatesOutsideOfNewPeriodException : TaskDurationException
    {
        public TaskEstimatesOutsideOfNewPeriodException(Task task) : base(task)
        {
        }

        protected override string GetReason()
        {
            return "Unable to modify the task. The existing estimates must remain within the task’s new dates.";
        }
    }
}
