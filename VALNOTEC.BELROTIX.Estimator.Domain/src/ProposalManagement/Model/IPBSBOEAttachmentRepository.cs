/*
 * Persistence contract for BOE attachments keyed by Guid. It offers a file-name check within a PBS
 * and lookups by id, proposal or PBS. Content is handled apart from the record: added as raw bytes
 * by attachment id, loaded as a content object, or copied between attachments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IPBSBOEAttachmentRepository : IRepository
    {
        Task<bool> NameExistsAsync(Guid pbs, string fileName);
        Task<PBSBOEAttachment> FindByAsync(Guid id);
        Task<IEnumerable<PBSBOEAttachment>> FindAllAsync(Guid proposal);
        Task<IEnumerable<PBSBOEAttachment>> FindByPBSAsync(Guid pbsId);
        Task<PBSBOEAttachmentContent> Load(PBSBOEAttachment pbsBOEAttachment);
        /// <summary>
        /// The return type is spelled System.Threading.Tasks.Task because this namespace also
        /// defines its own Task type.
        /// </summary>
        System.Threading.Tasks.Task CreateAsync(PBSBOEAttachment pbsBOEAttachment);
        System.Threading.Tasks.Task DeleteAsync(PBSBOEAttachment pbsBOEAttachment);
        System.Threading.Tasks.Task AddContentAsync(Guid pbsBOEAttachmentId, byte[] content);
        System.Threading.Tasks.Task CopyContentAsync(PBSBOEAttachment source, PBSBOEAttachment target);
    }
}
