/*
 * Domain event carrying a task SOW attachment brought in by import, a separate type from the
 * created event so handlers can tell the two apart.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskSOWAttachmentImported : DomainEvent
    {
        public TaskSOWAttachmentImported(TaskSOWAttachment taskSOWAttachment)
        {
            this.TaskSOWAttachment = taskSOWAttachment;
        }

        public TaskSOWAttachment TaskSOWAttachment { get; private set; }
    }
}
