/*
 * Domain event carrying a task BOE attachment brought in by import, a separate type from the
 * created event so handlers can tell the two apart.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskBOEAttachmentImported : DomainEvent
    {
        public TaskBOEAttachmentImported(TaskBOEAttachment taskBOEAttachment)
        {
            this.TaskBOEAttachment = taskBOEAttachment;
        }

        public TaskBOEAttachment TaskBOEAttachment { get; private set; }
    }
}
