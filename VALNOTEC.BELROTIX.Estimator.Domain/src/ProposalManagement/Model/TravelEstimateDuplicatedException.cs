/*
 * Marks a travel estimate that failed verification as a duplicate, handing the estimate and
 * verification unchanged to the base exception.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelEstimateDuplicatedException : TravelEstimateVerificationException
    {
        public TravelEstimateDuplicatedException(TravelEstimate estimate, TravelEstimateVerification verification)
            : base(estimate, verification)
        {
        }
    }
}
