/*
 * Binds a byte array to a BOE attachment's id by handing both unchanged to ContentBase, and adds
 * no members of its own.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class TaskBOEAttachmentContent : ContentBase
    {
        public TaskBOEAttachmentContent(EntityId taskBOEAttachmentId, byte[] content) 
            : base(taskBOEAttachmentId, content)
        { }
    }
}
