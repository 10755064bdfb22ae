/*
 * Storage contract for TaskBOEAttachment records, keyed by raw Guids rather than EntityId. Record
 * and file bytes are handled apart: Load returns a separate TaskBOEAttachmentContent,
 * AddContentAsync stores a byte array against an attachment id, and CopyContentAsync copies
 * content from a source attachment to a target.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskBOEAttachmentRepository : IRepository
    {
        /// <summary>
        /// File names are checked within a single task, given by its Guid.
        /// </summary>
        Task<bool> NameExistsAsync(Guid task, string fileName);
        Task<TaskBOEAttachment> FindByAsync(Guid id);
        Task<IEnumerable<TaskBOEAttachment>> FindByTaskAsync(Guid taskId);
        Task<IEnumerable<TaskBOEAttachment>> FindAllAsync(Guid proposal);
        Task<TaskBOEAttachmentContent> Load(TaskBOEAttachment taskBOEAttachment);
        System.Threading.Tasks.Task CreateAsync(TaskBOEAttachment pbsBOEAttachment);
        System.Threading.Tasks.Task DeleteAsync(TaskBOEAttachment taskBOEAttachment);
        System.Threading.Tasks.Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content);
        System.Threading.Tasks.Task CopyContentAsync(TaskBOEAttachment source, TaskBOEAttachment target);
    }
}
