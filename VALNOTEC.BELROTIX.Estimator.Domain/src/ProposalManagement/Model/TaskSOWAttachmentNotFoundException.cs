/*
 * Exception carrying the EntityId of a task SOW attachment that was not found. The constructor
 * rejects a null id, and GetMessage puts Id.Value into the text.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskSOWAttachmentNotFoundException : EstimatorException
    {
        public TaskSOWAttachmentNotFoundException(EntityId id)
        {
            Id = id ?? throw new ArgumentNullException("id");
        }

        public EntityId Id { get; set; }

        protected override string GetMessage()
        {
            return $"Task SOW Attachment '{Id.Value}' not found.";
        }
    }
}
