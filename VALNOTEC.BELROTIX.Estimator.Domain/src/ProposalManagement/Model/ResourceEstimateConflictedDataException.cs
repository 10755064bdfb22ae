/*
 * Exception that carries the resource estimate whose values are flagged as conflicted; the
 * estimate is required and kept for the handler.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceEstimateConflictedDataException : EstimatorException
    {
        public ResourceEstimateConflictedDataException(ResourceEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            Estimate = estimate;
        }

        public ResourceEstimate Estimate { get; private set; }

        protected override string GetMessage()
        {
            // The message is fixed text naming no field; callers inspect Estimate for detail.
            return $"Resource Estimate has conflicted values";
        }
    }
}
