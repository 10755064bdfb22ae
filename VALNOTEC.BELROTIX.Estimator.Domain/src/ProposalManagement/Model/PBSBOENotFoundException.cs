namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     Exception used when a PBS BOE is not found.
    /// </summary>
    public sealed class PBSBOENotFoundException : EstimatorException
    {
        /// <inheritdoc />
        public PBSBOENotFoundException(EntityId id)
        {
            // The message reads Id.Value, so a null id is refused here.
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        /// <summary>
        ///     The <see cref="EntityId" />.
        /// </summary>
        public EntityId Id { get; set; }

        /// <inheritdoc />
        protected override string GetMessage()
        {
            // The message says pbsId, but it prints whatever id this exception was given.
            return $"PBS BOE with pbsId '{this.Id.Value.ToString()}' not found.";
        }
    }
}
