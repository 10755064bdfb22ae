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
    /// The TaskBOEAttachment store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TaskBOEAttachmentRootEditManager : RootEditManager<ITaskBOEAttachmentRepository>, ITaskBOEAttachmentRepository
    {
        public TaskBOEAttachmentRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(TaskBOEAttachment taskBOEAttachment)
        {
            await repository.CreateAsync(taskBOEAttachment);
            ThrowIfAny();
        }

        public async Task DeleteAsync(TaskBOEAttachment taskBOEAttachment)
        {
            await repository.DeleteAsync(taskBOEAttachment);
            ThrowIfAny();
        }

        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            await repository.AddContentAsync(taskBOEAttachmentId, content);
            ThrowIfAny();
        }

        public async Task CopyContentAsync(TaskBOEAttachment source, TaskBOEAttachment target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
        }

        public async Task<IEnumerable<TaskBOEAttachment>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<TaskBOEAttachment> FindByAsync(Guid id)
            => await repository.FindByAsync(id);

        public async Task<IEnumerable<TaskBOEAttachment>> FindByTaskAsync(Guid taskId)
            => await repository.FindByTaskAsync(taskId);

        public async Task<TaskBOEAttachmentContent> Load(TaskBOEAttachment taskBOEAttachment)
            => await repository.Load(taskBOEAttachment);

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
            => await repository.NameExistsAsync(task, fileName);
    }
}
