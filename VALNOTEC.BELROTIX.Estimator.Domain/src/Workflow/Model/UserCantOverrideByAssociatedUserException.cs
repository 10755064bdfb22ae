/*
 * Exception raised when a user other than the workflow step's associated user tries to override an
 * item.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class UserCantOverrideByAssociatedUserException : EstimatorException
    {
        protected override string GetMessage() => $"Unable to override the item. Only the associated user of this Workflow step can override the item.";
    }
}
