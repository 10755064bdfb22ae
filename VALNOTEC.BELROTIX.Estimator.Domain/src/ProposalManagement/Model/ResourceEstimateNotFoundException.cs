/*
 * Exception for a resource estimate id that could not be resolved; it requires the id and puts its
 * value in the message.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceEstimateNotFoundException : EstimatorException
    {
        public ResourceEstimateNotFoundException(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            // Id.Value is interpolated so the message names the missing estimate; the null check
            // above keeps this access from failing.
            return $"Resource Estimate '{Id.Value}' not found";
        }
    }
}
