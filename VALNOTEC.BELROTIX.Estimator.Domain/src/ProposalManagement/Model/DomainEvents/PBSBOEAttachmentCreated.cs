/*
 * Domain event for a created PBSBOEAttachment. It stores the attachment reference as given, and
 * only the class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSBOEAttachmentCreated : DomainEvent
    {
        public PBSBOEAttachmentCreated(PBSBOEAttachment pbsBOEAttachment)
        {
            PBSBOEAttachment = pbsBOEAttachment;
        }
        public PBSBOEAttachment PBSBOEAttachment { get; private set; }
    }
}
