/*
 * Abstract base for duration and period errors on a resource estimate: it requires and stores the
 * estimate and leaves the message to each subclass.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class ResourceEstimateDurationException : EstimatorException
    {
        public ResourceEstimateDurationException(ResourceEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            Estimate = estimate;
        }

        public ResourceEstimate Estimate { get; private set; }
    }
}
