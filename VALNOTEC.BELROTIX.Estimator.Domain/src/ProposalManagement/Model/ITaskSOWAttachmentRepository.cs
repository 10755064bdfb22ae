/*
 * Storage contract for TaskSOWAttachment records keyed by raw Guids, shaped like
 * ITaskBOEAttachmentRepository. Load returns the separate content object, AddContentAsync stores
 * bytes against an attachment id, and CopyContentAsync copies content from a source attachment to
 * a target.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskSOWAttachmentRepository : IRepository
    {
        /// <summary>
        /// File names are checked within a single task, given by its Guid.
        /// </summary>
        Task<bool> NameExistsAsync(Guid task, string fileName);
        Task<TaskSOWAttachment> FindByAsync(Guid id);
        Task<IEnumerable<TaskSOWAttachment>> FindByTaskAsync(Guid taskId);
        Task<IEnumerable<TaskSOWAttachment>> FindAllAsync(Guid proposal);
        Task<TaskSOWAttachmentContent> Load(TaskSOWAttachment taskSOWAttachment);
        System.Threading.Tasks.Task CreateAsync(TaskSOWAttachment taskSOWAttachment);
        System.Threading.Tasks.Task DeleteAsync(TaskSOWAttachment taskSOWAttachment);
        System.Threading.Tasks.Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content);
        System.Threading.Tasks.Task CopyContentAsync(TaskSOWAttachment source, TaskSOWAttachment target);
    }
}
