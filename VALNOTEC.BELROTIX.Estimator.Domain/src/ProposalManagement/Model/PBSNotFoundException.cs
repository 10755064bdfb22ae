/*
 * Exception for a PBS element looked up by id and not found. The id is null-checked in the
 * constructor and Id has a private setter, so GetMessage can read Id.Value directly.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSNotFoundException : EstimatorException
    {
        public PBSNotFoundException(EntityId id) : base(null)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() => $"PBS Element '{Id.Value}' not found.";
    }
}
