/*
 * Signals that no workflow step sits at the given step number. Any int is accepted, including zero
 * or a negative, and it is exposed as StepNumber and echoed in the message.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStepPositionNotFoundException : EstimatorException
    {
        public WorkflowStepPositionNotFoundException(int stepNumber)
        {
            this.StepNumber = stepNumber;
        }

        public int StepNumber { get; private set; }

        protected override string GetMessage() =>
            $"Workflow Step number '{this.StepNumber}' not found";
    }
}
