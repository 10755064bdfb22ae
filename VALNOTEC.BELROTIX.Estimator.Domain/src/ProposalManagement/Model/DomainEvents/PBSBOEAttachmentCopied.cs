/*
 * Domain event for a copied PBSBOEAttachment. It pairs the Source attachment with the Target
 * attachment, and both references are stored unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSBOEAttachmentCopied : DomainEvent
    {
        public PBSBOEAttachmentCopied(PBSBOEAttachment source, PBSBOEAttachment target)
        {
            Source = source;
            Target = target;
        }
        public PBSBOEAttachment Source { get; private set; }
        public PBSBOEAttachment Target { get; private set; }
    }
}
