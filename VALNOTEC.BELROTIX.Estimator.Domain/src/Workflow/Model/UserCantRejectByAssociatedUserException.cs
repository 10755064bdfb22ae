/*
 * Exception raised when a user other than the workflow step's associated user tries to reject an
 * item.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class UserCantRejectByAssociatedUserException : EstimatorException
    {
        protected override string GetMessage() => $"Unable to reject the item. Only the associated user of this Workflow step can reject the item.";
    }
}
