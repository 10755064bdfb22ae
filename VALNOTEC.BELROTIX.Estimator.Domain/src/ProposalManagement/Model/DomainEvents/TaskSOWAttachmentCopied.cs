/*
 * Domain event for a copied task SOW attachment, pairing the source attachment with the target
 * copy so handlers can relate the new attachment to its origin.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskSOWAttachmentCopied : DomainEvent
    {
        public TaskSOWAttachmentCopied(TaskSOWAttachment source, TaskSOWAttachment target)
        {
            Source = source;
            Target = target;
        }

        public TaskSOWAttachment Source { get; private set; }
        public TaskSOWAttachment Target { get; private set; }
    }
}
