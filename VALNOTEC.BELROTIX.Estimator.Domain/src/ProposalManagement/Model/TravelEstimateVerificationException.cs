/*
 * Abstract base for errors that pair a travel estimate with a TravelEstimateVerification. Both
 * must be non-null, and the message comes from the verification rather than from fixed text.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class TravelEstimateVerificationException : EstimatorException
    {
        public TravelEstimateVerificationException(
            TravelEstimate estimate,
            TravelEstimateVerification verification
        ) : base()
        {
            Estimate = estimate ?? throw new ArgumentNullException(nameof(estimate));
            Verification = verification ?? throw new ArgumentNullException(nameof(verification));
        }

        public TravelEstimate Estimate { get; private set; }
        public TravelEstimateVerification Verification { get; private set; }

        protected override string GetMessage()
        {
            // The reason is fetched on each call, so the message text depends entirely on what the
            // stored verification returns.
            return Verification.GetReason();
        }
    }
}
