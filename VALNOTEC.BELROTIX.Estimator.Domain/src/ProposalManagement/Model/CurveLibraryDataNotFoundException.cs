/*
 * Exception naming a curve library id that was not found.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class CurveLibraryDataNotFoundException : EstimatorException
    {
        /// <summary>
        /// Passes a null message to the base and builds the text in GetMessage from Id; a null id
        /// throws.
        /// </summary>
        public CurveLibraryDataNotFoundException(EntityId id) : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
            => $"Curve Library Data '{Id.Value}' not found.";
    }
}
