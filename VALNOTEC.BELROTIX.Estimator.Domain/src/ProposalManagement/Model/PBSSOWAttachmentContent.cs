/*
 * Holds raw content bytes for an SOW attachment, keyed by the attachment's id, and passes both
 * straight to ContentBase.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class PBSSOWAttachmentContent : ContentBase
    {
        public PBSSOWAttachmentContent(EntityId pbsSOWAttachmentId, byte[] content)
            : base(pbsSOWAttachmentId, content)
        {
        }
    }
}
