/*
 * Domain event carrying the task BOE attachment that was deleted, assigned once by the constructor
 * and read through the TaskBOEAttachment property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskBOEAttachmentDeleted : DomainEvent
    {
        public TaskBOEAttachmentDeleted(TaskBOEAttachment boeAttachment)
        {
            this.TaskBOEAttachment = boeAttachment;
        }

        public TaskBOEAttachment TaskBOEAttachment { get; private set; }
    }
}
