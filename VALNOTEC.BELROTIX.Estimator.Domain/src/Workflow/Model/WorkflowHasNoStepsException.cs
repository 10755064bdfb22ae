/*
 * Raised when a workflow with no steps would be enabled; the message is fixed and carries no
 * identifier.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowHasNoStepsException : EstimatorException
    {
        public WorkflowHasNoStepsException() {}

        protected override string GetMessage() =>
            $"Workflow needs at least one step to be enabled.";
    }
}
