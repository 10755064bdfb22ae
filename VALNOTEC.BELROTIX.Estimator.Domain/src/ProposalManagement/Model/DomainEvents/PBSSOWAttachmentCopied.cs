/*
 * Domain event for a copied PBSSOWAttachment. It pairs the Source attachment with the Target
 * attachment, and both references are stored unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSSOWAttachmentCopied : DomainEvent
    {
        public PBSSOWAttachmentCopied(PBSSOWAttachment source, PBSSOWAttachment target)
        {
            Source = source;
            Target = target;
        }
        public PBSSOWAttachment Source { get; private set; }
        public PBSSOWAttachment Target { get; private set; }
    }
}
