/*
 * Exception for an SOW attachment id that was not found. The constructor rejects a null id, and
 * GetMessage embeds that id's Value in the message text.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSSOWAttachmentNotFoundException : EstimatorException
    {
        public PBSSOWAttachmentNotFoundException(EntityId id) : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; set; }

        protected override string GetMessage() => $"PBS SOW Attachment '{Id.Value}' not found.";
    }
}
