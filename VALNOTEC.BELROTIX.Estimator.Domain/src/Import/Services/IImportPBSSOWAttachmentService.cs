/*
 * Async import of a PBSAttachmentInfoCollection onto the PBS with the given id, returning the
 * created PBSSOWAttachment items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportPBSSOWAttachmentService
    {
        Task<IEnumerable<PBSSOWAttachment>> ImportAsync(PBSAttachmentInfoCollection attachments, EntityId pbs, TaskCustomFieldTextLink textLinkType);
    }
}
