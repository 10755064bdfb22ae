/*
 * Exception carrying the id of a custom resource field that could not be found; its message quotes
 * the id's value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class CustomResourceFieldNotFoundException : EstimatorException
    {
        public CustomResourceFieldNotFoundException(EntityId id)
        {
            // Null is refused so that GetMessage can read Id.Value without a null check.
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            this.Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() => $"Custom Resource Field '{this.Id.Value}' not found";
    }
}
