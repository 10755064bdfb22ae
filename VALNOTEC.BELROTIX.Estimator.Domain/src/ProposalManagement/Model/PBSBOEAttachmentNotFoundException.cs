namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     Exception used when a PBS BOE Attchment is not found.
    /// </summary>
    public sealed class PBSBOEAttachmentNotFoundException : EstimatorException
    {
        /// <inheritdoc />
        public PBSBOEAttachmentNotFoundException(EntityId id)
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
            // The id is formatted through ToString on its underlying value.
            return $"PBS BOE Attachment '{this.Id.Value.ToString()}' not found.";
        }
    }
}
