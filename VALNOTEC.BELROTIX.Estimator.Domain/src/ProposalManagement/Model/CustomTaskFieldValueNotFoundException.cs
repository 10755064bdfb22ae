/*
 * Exception that carries the identifier of a custom task field value that could not be found, and
 * quotes that identifier's Value in its message.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class CustomTaskFieldValueNotFoundException : EstimatorException
    {
        public CustomTaskFieldValueNotFoundException(EntityId id) : base(null)
        {
            // Rejecting null here keeps GetMessage from dereferencing a null Id.
            if (id == null) throw new ArgumentNullException(nameof(id));

            Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Custom Task Field Value '{Id.Value}' not found";
        }
    }
}
