/*
 * Persistence contract for SOW attachments keyed by Guid. It offers a file-name check within a PBS
 * and lookups by id, proposal or PBS. Bytes are added by attachment id, loaded as a content
 * object, or copied from one attachment to another.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IPBSSOWAttachmentRepository : IRepository
    {
        Task<bool> NameExistsAsync(Guid pbs, string fileName);
        Task<PBSSOWAttachment> FindByAsync(Guid id);
        Task<IEnumerable<PBSSOWAttachment>> FindAllAsync(Guid proposal);
        Task<IEnumerable<PBSSOWAttachment>> FindByPBSAsync(Guid pbsId);
        Task<PBSSOWAttachmentContent> LoadAsync(PBSSOWAttachment pbsSOWAttachment);
        System.Threading.Tasks.Task CreateAsync(PBSSOWAttachment pbsSOWAttachment);
        System.Threading.Tasks.Task DeleteAsync(PBSSOWAttachment pbsSOWAttachment);
        System.Threading.Tasks.Task AddContentAsync(Guid pbsSOWAttachmentId, byte[] content);
        /// <summary>
        /// The fully qualified Task avoids a clash with the Task type in this namespace.
        /// </summary>
        System.Threading.Tasks.Task CopyContentAsync(PBSSOWAttachment source, PBSSOWAttachment target);
    }
}
