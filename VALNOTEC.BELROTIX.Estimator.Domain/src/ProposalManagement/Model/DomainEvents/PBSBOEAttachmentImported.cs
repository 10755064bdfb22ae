/*
 * Domain event for an imported PBSBOEAttachment. The property has a public setter, so any code can
 * replace the attachment after construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSBOEAttachmentImported : DomainEvent
    {
        public PBSBOEAttachmentImported(PBSBOEAttachment pbsBOEAttachment)
        {
            PBSBOEAttachment = pbsBOEAttachment;
        }
        public PBSBOEAttachment PBSBOEAttachment { get; set; }
    }
}
