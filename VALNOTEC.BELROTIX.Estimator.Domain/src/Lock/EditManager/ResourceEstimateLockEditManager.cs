using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the ResourceEstimate store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class ResourceEstimateLockEditManager
        : LockEditManager<ResourceEstimate>, IResourceEstimateRepository
    {
        private IResourceEstimateRepository repository;

        public ResourceEstimateLockEditManager(IServiceProvider provider, IResourceEstimateRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Create and delete are judged by the task's lock, since the estimate may have none of its own; update by the estimate's lock.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(EditAction action)
        {
            return action == EditAction.Update ?
                (IEditStrategy)new ResourceEstimateLockEditStrategy(provider) :
                (IEditStrategy)new ResourceEstimateLockCreateStrategy(provider);
        }

        public async Task CreateAsync(ResourceEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Create, estimate))
            {
                await repository.CreateAsync(estimate);
            }
        }

        public async Task CreateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            var editResult = await BeginEditAsync(EditAction.Create, estimates.ToArray());
            await repository.CreateBatchAsync(editResult.GetSucceeded<ResourceEstimate>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task DeleteAsync(ResourceEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Delete, estimate))
            {
                await repository.DeleteAsync(estimate);
            }
        }

        public async Task UpdateAsync(ResourceEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Update, estimate))
            {
                await repository.UpdateAsync(estimate);
            }
        }

        public async Task UpdateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            var editResult = await BeginEditAsync(EditAction.Update, estimates.ToArray());
            await repository.UpdateBatchAsync(editResult.GetSucceeded<ResourceEstimate>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task<bool> ExistsAsync(EntityId task, EntityId alias)
            => await repository.ExistsAsync(task, alias);

        public async Task<IEnumerable<ResourceEstimate>> FindAllAsync(EntityId proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<IEnumerable<ResourceEstimate>> FindAllAsync(EntityId proposal, IEnumerable<CurveKey> curves)
            => await repository.FindAllAsync(proposal, curves);

        public async Task<IEnumerable<ResourceEstimate>> FindByAliasAsync(EntityId alias)
            => await repository.FindByAliasAsync(alias);

        public async Task<ResourceEstimate> FindByAsync(EntityId id)
            => await repository.FindByAsync(id);

        public async Task<IEnumerable<ResourceEstimate>> FindByPBSAsync(EntityId pbs)
            => await repository.FindByPBSAsync(pbs);

        public async Task<IEnumerable<ResourceEstimate>> FindByTaskAsync(EntityId task)
            => await repository.FindByTaskAsync(task);

        public async Task<IEnumerable<ResourceEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks)
            => await repository.FindByTasksAsync(tasks);

        public async Task<IEnumerable<ResourceEstimate>> GetDiscretes(EntityId proposal)
            => await repository.GetDiscretes(proposal);

        public async Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedCurveIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<bool> HasDiscrete(EntityId proposal)
            => await repository.HasDiscrete(proposal);
    }
}
