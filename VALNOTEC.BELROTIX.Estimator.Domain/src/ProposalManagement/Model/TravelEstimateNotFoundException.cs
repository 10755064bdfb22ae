/*
 * Signals that no travel estimate exists for a given EntityId. The id must be non-null, and its
 * Value is put into the message.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelEstimateNotFoundException : EstimatorException
    {
        public TravelEstimateNotFoundException(EntityId id) : base()
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }
        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            // Id cannot be null here because the constructor rejects null before any message is
            // built.
            return $"Travel Estimate '{Id.Value}' not found";
        }
    }
}
