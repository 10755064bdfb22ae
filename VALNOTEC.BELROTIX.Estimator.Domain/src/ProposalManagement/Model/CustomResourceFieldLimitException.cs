/*
 * Exception with a fixed message about the 100-field limit; it holds no state and takes no
 * arguments.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class CustomResourceFieldLimitException : EstimatorException
    {
        protected override string GetMessage() => $"Limit is 100 Fields";
    }
}
