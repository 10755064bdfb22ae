/*
 * Domain event carrying a newly created task BOE attachment, stored once by the constructor in the
 * single TaskBOEAttachment property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskBOEAttachmentCreated : DomainEvent
    {
        public TaskBOEAttachmentCreated(TaskBOEAttachment taskBOEAttachment)
        {
            this.TaskBOEAttachment = taskBOEAttachment;
        }

        public TaskBOEAttachment TaskBOEAttachment { get; private set; }
    }
}
