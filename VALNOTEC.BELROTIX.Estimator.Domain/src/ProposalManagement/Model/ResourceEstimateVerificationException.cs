/*
 * Abstract base for exceptions built from a failed ResourceEstimateVerification: it stores the
 * estimate and the verification, both required, and takes its message from the verification.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class ResourceEstimateVerificationException : EstimatorException
    {
        public ResourceEstimateVerificationException(ResourceEstimate estimate, ResourceEstimateVerification verification)
        {
            Estimate = estimate ?? throw new ArgumentNullException(nameof(estimate));
            Verification = verification ?? throw new ArgumentNullException(nameof(verification));
        }

        public ResourceEstimate Estimate { get; private set; }

        public ResourceEstimateVerification Verification { get; private set; }

        protected override string GetMessage()
        {
            // The reason is fetched each time the message is built, not captured in the
            // constructor.
            return Verification.GetReason();
        }
    }
}
