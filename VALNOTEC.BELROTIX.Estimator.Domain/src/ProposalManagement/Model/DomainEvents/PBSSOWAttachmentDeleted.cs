/*
 * Domain event for a deleted PBSSOWAttachment. The constructor keeps the attachment reference
 * passed in, without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSSOWAttachmentDeleted : DomainEvent
    {
        public PBSSOWAttachmentDeleted(PBSSOWAttachment sowAttachment)
        {
            PBSSOWAttachment = sowAttachment;
        }
        public PBSSOWAttachment PBSSOWAttachment { get; private set; }
    }
}
