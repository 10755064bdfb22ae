/*
 * Domain event for an imported PBSSOWAttachment. The property has a public setter, so any code can
 * replace the attachment after construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSSOWAttachmentImported : DomainEvent
    {
        public PBSSOWAttachmentImported(PBSSOWAttachment pbsSOWAttachment)
        {
            PBSSOWAttachment = pbsSOWAttachment;
        }
        public PBSSOWAttachment PBSSOWAttachment { get; set; }
    }
}
