/*
 * Signals that two workflow steps were given the same position.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class DuplicatedWorkflowStepPositionException : EstimatorException
    {
        #region Constructors
        public DuplicatedWorkflowStepPositionException() {}

        #endregion

        #region Methods

        /// <summary>
        /// The message is fixed and names no position, because the exception holds no state.
        /// </summary>
        protected override string GetMessage() =>
            $"Workflow Step Positions can't be repeated";

        #endregion
    }
}
