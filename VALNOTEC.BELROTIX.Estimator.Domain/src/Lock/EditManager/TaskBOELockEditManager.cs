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
    /// Guards the TaskBOE store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TaskBOELockEditManager
        : LockEditManager<TaskBOE>, ITaskBOERepository
    {
        private readonly ITaskBOERepository repository;

        public TaskBOELockEditManager(IServiceProvider provider, ITaskBOERepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new TaskBOELockEditStrategy(provider);

        public async Task CopyContentAsync(TaskBOE source, TaskBOE target)
        {
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task CreateAsync(TaskBOE taskBOE)
        {
            if (await CanEditAsync(EditAction.Create, taskBOE))
            {
                await repository.CreateAsync(taskBOE);
            }
        }

        public async Task UpdateAsync(TaskBOEContent content)
        {
            var current = await ResolveTaskBOE(content.OwnerId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.UpdateAsync(content);
            }
        }

        public async Task<IEnumerable<TaskBOE>> FindAllAsync(System.Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskBOE> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskBOEContent> LoadAsync(TaskBOE taskBOE)
        {
            return await repository.LoadAsync(taskBOE);
        }

        public async Task<TaskBOE> FindByIdAsync(Guid id)
        {
            return await repository.FindByIdAsync(id);
        }
        private async Task<TaskBOE> ResolveTaskBOE(EntityId id)
        {
            var exists = await FindByIdAsync(id.Value);

            if(exists == null)
            {

                throw new TaskNotFoundException(id);
            }

            return exists;

        }

    }
}
