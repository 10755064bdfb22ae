/*
 * Domain event carrying the task SOW attachment that was deleted, assigned once by the constructor
 * and read through the TaskSOWAttachment property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskSOWAttachmentDeleted : DomainEvent
    {
        public TaskSOWAttachmentDeleted(TaskSOWAttachment sowAttachment)
        {
            this.TaskSOWAttachment = sowAttachment;
        }

        public TaskSOWAttachment TaskSOWAttachment { get; private set; }
    }
}
