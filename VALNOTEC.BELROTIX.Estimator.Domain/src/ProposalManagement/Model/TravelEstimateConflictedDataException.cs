/*
 * Exception that carries the TravelEstimate whose values conflict. A null estimate is rejected
 * with ArgumentNullException, and the message is fixed text with no estimate details.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelEstimateConflictedDataException : EstimatorException
    {
        public TravelEstimateConflictedDataException(TravelEstimate estimate) : base()
        {
            Estimate = estimate ?? throw new ArgumentNullException(nameof(estimate));
        }

        public TravelEstimate Estimate { get; private set; }

        protected override string GetMessage()
        {
            return "Travel Estimate has conflicted values";
        }
    }
}
