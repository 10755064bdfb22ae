/*
 * Exception that carries the EntityId of an access tag that was looked up and not found, and puts
 * its value in the message.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class AccessTagNotFoundException : EstimatorException
    {
        public AccessTagNotFoundException(EntityId id)
            : base()
        {
            // Null is rejected here so GetMessage can read Id.Value without a check.
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() => $"Access Tag '{Id.Value}' not found.";
    }
}
