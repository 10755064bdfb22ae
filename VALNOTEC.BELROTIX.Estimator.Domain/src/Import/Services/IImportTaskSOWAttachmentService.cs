/*
 * Declares an asynchronous import that turns a collection of task attachment infos into task SOW
 * attachments for a single task. The caller passes the text link type to use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTaskSOWAttachmentService
    {
        Task<IEnumerable<TaskSOWAttachment>> ImportAsync(TaskAttachmentInfoCollection attachments, EntityId task, TaskCustomFieldTextLink textLinkType);
    }
}
