using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the Task store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TaskLockEditManager
        : LockEditManager<Task>, ITaskRepository
    {
        private ITaskRepository repository;

        public TaskLockEditManager(IServiceProvider provider, ITaskRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new TaskLockEditStrategy(provider);

        public async System.Threading.Tasks.Task DeleteAsync(IEnumerable<Task> aggregates)
        {
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());
            await repository.DeleteAsync(editResult.GetSucceeded<Task>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async System.Threading.Tasks.Task UpdateAsync(Task task)
        {
            if (await CanEditAsync(EditAction.Update, task))
            {
                await repository.UpdateAsync(task);
            }
        }

        public async System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<Task> tasks)
        {
            var editResult = await BeginEditAsync(EditAction.Update, tasks.ToArray());
            await repository.UpdateBatchAsync(editResult.GetSucceeded<Task>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async System.Threading.Tasks.Task CreateAsync(Task task)
            => await repository.CreateAsync(task);

        public async System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<Task> tasks)
            => await repository.CreateBatchAsync(tasks);

        public async Task<bool> ExistsAsync(EntityId proposal, StandardName name)
            => await repository.ExistsAsync(proposal, name);

        public async Task<Task> FindByAsync(EntityId id, ITaskCache cache)
            => await repository.FindByAsync(id, cache);

        public async Task<Task> FindByAsync(EntityId id)
            => await ((IRepository<Task>)repository).FindByAsync(id);

        public async Task<Task> FindByNameAsync(EntityId proposal, StandardName name, ITaskCache cache = null)
            => await repository.FindByNameAsync(proposal, name, cache);

        public async Task<IEnumerable<Task>> FindAllAsync(EntityId proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<IEnumerable<Task>> FindAllAsync(IEnumerable<EntityId> tasks)
            => await repository.FindAllAsync(tasks);

        public async Task<IEnumerable<Task>> FindAllByPBSAsync(EntityId pbs)
            => await repository.FindAllByPBSAsync(pbs);

        public async Task<bool> HasTasksAsync(EntityId proposal)
            => await repository.HasTasksAsync(proposal);

        public async Task<bool> CanRenameAsync(Task task, StandardName name)
            => await repository.CanRenameAsync(task, name);

        public async Task<bool> CanChangeDurationAsync(Task task, DurationAdjustment adjustment)
            => await repository.CanChangeDurationAsync(task, adjustment);
    }
}
