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
    /// Guards the TaskSOW store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TaskSOWLockEditManager
        : LockEditManager<TaskSOW>, ITaskSOWRepository
    {
        private readonly ITaskSOWRepository repository;

        public TaskSOWLockEditManager(IServiceProvider provider, ITaskSOWRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new TaskSOWLockEditStrategy(provider);

        public async Task CopyContentAsync(TaskSOW source, TaskSOW target)
        {
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task CreateAsync(TaskSOW taskSOW)
        {
            if (await CanEditAsync(EditAction.Create, taskSOW))
            {
                await repository.CreateAsync(taskSOW);
            }
        }

        public async Task UpdateAsync(TaskSOWContent content)
        {

            var current = await ResolveTaskSOWAsync(content.OwnerId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.UpdateAsync(content);
            }

        }

        public async Task<IEnumerable<TaskSOW>> FindAllAsync(System.Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskSOW> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskSOWContent> LoadAsync(TaskSOW taskSOW)
        {
            return await repository.LoadAsync(taskSOW);
        }

        public async Task<TaskSOW> FindByIdAsync(Guid id)
        {
            return await repository.FindByIdAsync(id);
        }
        private async Task<TaskSOW> ResolveTaskSOWAsync(EntityId id)
        {
            var exists = await FindByIdAsync(id.Value);

            if (exists == null)
            {

                throw new TaskNotFoundException(id);
            }

            return exists;

        }

    }
}
