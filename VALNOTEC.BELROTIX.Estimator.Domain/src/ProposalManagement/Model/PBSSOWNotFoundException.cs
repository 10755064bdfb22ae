namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     Exception used when a PBS SOW is not found.
    /// </summary>
    public sealed class PBSSOWNotFoundException : EstimatorException
    {
        /// <inheritdoc />
        public PBSSOWNotFoundException(EntityId id)
        {
            // The id is required because GetMessage reads Id.Value.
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
            return $"PBS SOW with pbsId '{this.Id.Value.ToString()}' not found.";
        }
    }
}
