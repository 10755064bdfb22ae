/*
 * Domain event for a copied task BOE attachment, pairing the source attachment with the target
 * copy so handlers can relate the new attachment to its origin.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskBOEAttachmentCopied : DomainEvent
    {
        public TaskBOEAttachmentCopied(TaskBOEAttachment source, TaskBOEAttachment target)
        {
            Source = source;
            Target = target;
        }

        public TaskBOEAttachment Source { get; private set; }
        public TaskBOEAttachment Target { get; private set; }
    }
}
