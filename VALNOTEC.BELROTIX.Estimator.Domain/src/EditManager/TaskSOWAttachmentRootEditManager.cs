using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The TaskSOWAttachment store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TaskSOWAttachmentRootEditManager : RootEditManager<ITaskSOWAttachmentRepository>, ITaskSOWAttachmentRepository
    {
        public TaskSOWAttachmentRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(TaskSOWAttachment taskSOWAttachment)
        {
            await repository.CreateAsync(taskSOWAttachment);
            ThrowIfAny();
        }

        public async Task DeleteAsync(TaskSOWAttachment taskSOWAttachment)
        {
            await repository.DeleteAsync(taskSOWAttachment);
            ThrowIfAny();
        }

        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            await repository.AddContentAsync(taskSOWAttachmentId, content);
            ThrowIfAny();
        }

        public async Task CopyContentAsync(TaskSOWAttachment source, TaskSOWAttachment target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
        }

        public async Task<IEnumerable<TaskSOWAttachment>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<TaskSOWAttachment> FindByAsync(Guid id)
            => await repository.FindByAsync(id);

        public async Task<IEnumerable<TaskSOWAttachment>> FindByTaskAsync(Guid taskId)
            => await repository.FindByTaskAsync(taskId);

        public async Task<TaskSOWAttachmentContent> Load(TaskSOWAttachment taskSOWAttachment)
            => await repository.Load(taskSOWAttachment);

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
            => await repository.NameExistsAsync(task, fileName);
    }
}
