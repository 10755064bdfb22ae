/*
 * Abstract base that holds the non-null TravelEstimate for the duration and period errors derived
 * from it, while each derived type supplies its own message.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class TravelEstimateDurationException : EstimatorException
    {
        public TravelEstimateDurationException(TravelEstimate estimate) : base()
        {
            Estimate = estimate ?? throw new ArgumentNullException(nameof(estimate));
        }

        public TravelEstimate Estimate { get; private set; }
    }
}
