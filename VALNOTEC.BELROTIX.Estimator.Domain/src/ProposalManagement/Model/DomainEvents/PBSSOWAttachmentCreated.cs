/*
 * Domain event for a created PBSSOWAttachment. It stores the attachment reference as given, and
 * only the class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSSOWAttachmentCreated : DomainEvent
    {
        public PBSSOWAttachmentCreated(PBSSOWAttachment pbsSOWAttachment)
        {
            PBSSOWAttachment = pbsSOWAttachment;
        }
        public PBSSOWAttachment PBSSOWAttachment { get; private set; }
    }
}
