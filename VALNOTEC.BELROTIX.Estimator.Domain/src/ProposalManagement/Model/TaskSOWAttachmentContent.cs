/*
 * Binds a byte array to a SOW attachment's id by handing both unchanged to ContentBase, and adds
 * no members of its own.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class TaskSOWAttachmentContent : ContentBase
    {
        public TaskSOWAttachmentContent(EntityId taskSOWAttachmentId, byte[] content) 
            : base(taskSOWAttachmentId, content)
        { }
    }
}
