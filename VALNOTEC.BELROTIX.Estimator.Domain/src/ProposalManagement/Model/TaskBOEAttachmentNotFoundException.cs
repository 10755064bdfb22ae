/*
 * Exception carrying the EntityId of a task BOE attachment that was not found. The constructor
 * rejects a null id, and GetMessage puts Id.Value into the text.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskBOEAttachmentNotFoundException : EstimatorException
    {
        public TaskBOEAttachmentNotFoundException(EntityId id)
        {
            Id = id ?? throw new ArgumentNullException("id");
        }

        public EntityId Id { get; set; }

        protected override string GetMessage()
        {
            return $"Task BOE Attachment '{Id.Value}' not found.";
        }
    }
}
