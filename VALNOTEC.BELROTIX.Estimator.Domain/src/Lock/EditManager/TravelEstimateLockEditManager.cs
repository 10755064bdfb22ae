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
    /// Guards the TravelEstimate store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TravelEstimateLockEditManager
        : LockEditManager<TravelEstimate>, ITravelEstimateRepository
    {
        private ITravelEstimateRepository repository;

        public TravelEstimateLockEditManager(IServiceProvider provider, ITravelEstimateRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Create and delete are judged by the task's lock, since the estimate may have none of its own; update by the estimate's lock.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(EditAction action)
        {
            return action == EditAction.Update ?
                (IEditStrategy)new TravelEstimateLockEditStrategy(provider) :
                (IEditStrategy)new TravelEstimateLockCreateStrategy(provider);
        }

        public async Task CreateAsync(TravelEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Create, estimate))
            {
                await repository.CreateAsync(estimate);
            }
        }

        public async Task CreateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            var editResult = await BeginEditAsync(EditAction.Create, estimates.ToArray());

            await repository.CreateBatchAsync(editResult.GetSucceeded<TravelEstimate>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task DeleteAsync(TravelEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Delete, estimate))
            {
                await repository.DeleteAsync(estimate);
            }
        }

        public async Task UpdateAsync(TravelEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Update, estimate))
            {
                await repository.UpdateAsync(estimate);
            }
        }

        public async Task UpdateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            var editResult = await BeginEditAsync(EditAction.Update, estimates.ToArray());

            await repository.UpdateBatchAsync(editResult.GetSucceeded<TravelEstimate>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task<bool> ExistsAsync(EntityId task, EntityId travel)
        {
            return await repository.ExistsAsync(task, travel);
        }

        public async Task<IEnumerable<TravelEstimate>> FindAllAsync(EntityId proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TravelEstimate> FindByAsync(EntityId id)
        {
            return await repository.FindByAsync(id);
        }

        public async Task<IEnumerable<TravelEstimate>> FindByPBSAsync(EntityId pbs)
        {
            return await repository.FindByPBSAsync(pbs);
        }

        public async Task<IEnumerable<TravelEstimate>> FindByTaskAsync(EntityId task)
        {
            return await repository.FindByTaskAsync(task);
        }

        public async Task<IEnumerable<TravelEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks)
        {
            return await repository.FindByTasksAsync(tasks);
        }

        public async Task<IEnumerable<TravelEstimate>> FindByTravelAsync(EntityId travel)
        {
            return await repository.FindByTravelAsync(travel);
        }

        public async Task<IEnumerable<TravelEstimate>> GetDiscretes(EntityId proposal)
        {
            return await repository.GetDiscretes(proposal);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedCurveIdsAsync(proposal, conflictedIds, sourceId);
        }

        public async Task<bool> HasDiscrete(EntityId proposal)
        {
            return await repository.HasDiscrete(proposal);
        }
    }
}
