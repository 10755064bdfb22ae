/*
 * Async import of a TaskAttachmentInfoCollection onto the task with the given id, returning the
 * created TaskBOEAttachment items; TaskCustomFieldTextLink is passed through.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTaskBOEAttachmentService
    {
        Task<IEnumerable<TaskBOEAttachment>> ImportAsync(TaskAttachmentInfoCollection attachments, EntityId task, TaskCustomFieldTextLink textLinkType);
    }
}
