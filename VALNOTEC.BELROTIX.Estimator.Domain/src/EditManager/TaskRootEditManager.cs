using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The Task store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TaskRootEditManager : RootEditManager<ITaskRepository>, ITaskRepository
    {
        public TaskRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async System.Threading.Tasks.Task DeleteAsync(IEnumerable<Task> aggregates)
        {
            await repository.DeleteAsync(aggregates);
            ThrowIfAny();
        }

        public async System.Threading.Tasks.Task UpdateAsync(Task task)
        {
            await repository.UpdateAsync(task);
            ThrowIfAny();
        }

        public async System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<Task> tasks)
        {
            await repository.UpdateBatchAsync(tasks);
            ThrowIfAny();
        }

        public async System.Threading.Tasks.Task CreateAsync(Task task)
        {
            await repository.CreateAsync(task);
            ThrowIfAny();
        }

        public async System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<Task> tasks)
        {
            await repository.CreateBatchAsync(tasks);
            ThrowIfAny();
        }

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
