/*
 * Domain event for a deleted PBSBOEAttachment. The constructor keeps the attachment reference
 * passed in, without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSBOEAttachmentDeleted : DomainEvent
    {
        public PBSBOEAttachmentDeleted(PBSBOEAttachment boeAttachment)
        {
            PBSBOEAttachment = boeAttachment;
        }
        public PBSBOEAttachment PBSBOEAttachment { get; private set; }
    }
}
