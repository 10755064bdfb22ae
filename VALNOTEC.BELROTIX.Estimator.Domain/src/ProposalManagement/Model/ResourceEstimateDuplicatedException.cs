/*
 * Sealed subtype of the resource-estimate verification exception, so callers can catch this case
 * on its own.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceEstimateDuplicatedException : ResourceEstimateVerificationException
    {
        /// <summary>
        /// Holds no state of its own and hands the estimate and verification unchanged to the base
        /// constructor.
        /// </summary>
        public ResourceEstimateDuplicatedException(ResourceEstimate estimate, VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services.ResourceEstimateVerification verification) : base(estimate, verification)
        { }
    }
}
