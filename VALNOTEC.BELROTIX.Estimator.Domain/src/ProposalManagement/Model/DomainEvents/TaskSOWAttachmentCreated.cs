/*
 * Domain event carrying a newly created task SOW attachment, stored once by the constructor in the
 * single TaskSOWAttachment property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskSOWAttachmentCreated : DomainEvent
    {
        public TaskSOWAttachmentCreated(TaskSOWAttachment taskSOWAttachment)
        {
            this.TaskSOWAttachment = taskSOWAttachment;
        }

        public TaskSOWAttachment TaskSOWAttachment { get; private set; }
    }
}
