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
    /// Guards the TaskSOWAttachment store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TaskSOWAttachmentLockEditManager
        : LockEditManager<TaskSOWAttachment>, ITaskSOWAttachmentRepository
    {
        private readonly ITaskSOWAttachmentRepository repository;

        public TaskSOWAttachmentLockEditManager(IServiceProvider provider, ITaskSOWAttachmentRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new TaskSOWAttachmentLockEditStrategy(provider);

        public async Task CreateAsync(TaskSOWAttachment taskSOWAttachment)
        {
            if (await CanEditAsync(EditAction.Create, taskSOWAttachment))
            {
                await repository.CreateAsync(taskSOWAttachment);
            }

        }

        public async Task DeleteAsync(TaskSOWAttachment taskSOWAttachment)
        {
            if (await CanEditAsync(EditAction.Delete, taskSOWAttachment))
            {
                await repository.DeleteAsync(taskSOWAttachment);
            }
        }

        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            var current = await ResolveTaskSOWAttachmentAsync((EntityId)taskSOWAttachmentId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.AddContentAsync(taskSOWAttachmentId, content);
            }

        }

        public async Task CopyContentAsync(TaskSOWAttachment source, TaskSOWAttachment target)
        {
            if(await CanEditAsync(EditAction.Create, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task<IEnumerable<TaskSOWAttachment>> FindAllAsync(Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskSOWAttachment> FindByAsync(Guid id)
        {
            return await repository.FindByAsync(id);
        }
        public async Task<IEnumerable<TaskSOWAttachment>> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskSOWAttachmentContent> Load(TaskSOWAttachment taskSOWAttachment)
        {
            return await repository.Load(taskSOWAttachment);
        }

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
        {
            return await repository.NameExistsAsync(task, fileName);
        }

        private async Task<TaskSOWAttachment> ResolveTaskSOWAttachmentAsync(EntityId taskSOWAttachmentId)
        {
            return await repository.FindByAsync((Guid)taskSOWAttachmentId);
        }

    }
}
