using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the TaskBOEAttachment store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TaskBOEAttachmentLockEditManager
        : LockEditManager<TaskBOEAttachment>, ITaskBOEAttachmentRepository
    {
        private readonly ITaskBOEAttachmentRepository repository;

        public TaskBOEAttachmentLockEditManager(IServiceProvider provider, ITaskBOEAttachmentRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new TaskBOEAttachmentLockEditStrategy(provider);

        public async Task CreateAsync(TaskBOEAttachment taskBOEAttachment)
        {
            if (await CanEditAsync(EditAction.Create, taskBOEAttachment))
            {
                await repository.CreateAsync(taskBOEAttachment);
            }

        }

        public async Task DeleteAsync(TaskBOEAttachment taskBOEAttachment)
        {
            if (await CanEditAsync(EditAction.Delete, taskBOEAttachment))
            {
                await repository.DeleteAsync(taskBOEAttachment);
            }
        }

        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            var current = await ResolveTaskBOEAttachmentAsync((EntityId)taskBOEAttachmentId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.AddContentAsync(taskBOEAttachmentId, content);
            }

        }

        public async Task CopyContentAsync(TaskBOEAttachment source, TaskBOEAttachment target)
        {
            if(await CanEditAsync(EditAction.Create, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task<IEnumerable<TaskBOEAttachment>> FindAllAsync(Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskBOEAttachment> FindByAsync(Guid id)
        {
            return await repository.FindByAsync(id);
        }
        public async Task<IEnumerable<TaskBOEAttachment>> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskBOEAttachmentContent> Load(TaskBOEAttachment taskBOEAttachment)
        {
            return await repository.Load(taskBOEAttachment);
        }

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
        {
            return await repository.NameExistsAsync(task, fileName);
        }

        private async Task<TaskBOEAttachment> ResolveTaskBOEAttachmentAsync(EntityId taskBOEAttachmentId)
        {
            return await repository.FindByAsync((Guid)taskBOEAttachmentId);
        }

    }
}
