/*
 * Exception with a fixed message, for a user who is not an associated user and tries to make
 * changes.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class UserIsNotAssociatedException : EstimatorException
    {
        protected override string GetMessage() => $"User is not an Associated User and can't do changes.";
    }
}
