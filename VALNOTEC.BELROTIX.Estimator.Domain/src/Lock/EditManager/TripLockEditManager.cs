using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the Trip store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class TripLockEditManager
        : LockEditManager<Travel>, ITravelRepository, IRepository<Travel>
    {
        private ITravelRepository repository;

        public TripLockEditManager(IServiceProvider provider, ITravelRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Create is judged by the element's lock, as for aliases; update and delete by the trip's lock.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(EditAction action)
        {
            return action == EditAction.Create ?
                (IEditStrategy)new TripLockCreateStrategy(provider) :
                (IEditStrategy)new TripLockEditStrategy(provider);
        }

        public async Task CreateAsync(Travel travel)
        {
            if (await CanEditAsync(EditAction.Create, travel))
            {
                await repository.CreateAsync(travel);
            }
        }

        public async Task CreateBatchAsync(IEnumerable<Travel> travels)
        {
            var editResult = await BeginEditAsync(EditAction.Create, travels.ToArray());

            await repository.CreateBatchAsync(editResult.GetSucceeded<Travel>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task DeleteAsync(IEnumerable<Travel> aggregates)
        {
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());

            await repository.DeleteAsync(editResult.GetSucceeded<Travel>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task UpdateAsync(Travel travel)
        {
            if (await CanEditAsync(EditAction.Update, travel))
            {
                await repository.UpdateAsync(travel);
            }
        }

        public async Task UpdateBatchAsync(IEnumerable<Travel> travels)
        {
            var editResult = await BeginEditAsync(EditAction.Update, travels.ToArray());

            await repository.UpdateBatchAsync(editResult.GetSucceeded<Travel>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task<bool> ExistsAsync(EntityId pbs, StandardName name)
        {
            return await repository.ExistsAsync(pbs, name);
        }

        public async Task<IEnumerable<Travel>> FindAllAsync(EntityId proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<IEnumerable<Travel>> FindAllByTravelsAsync(EntityId proposal, IEnumerable<EntityId> travels)
        {
            return await repository.FindAllByTravelsAsync(proposal, travels);
        }

        public async Task<Travel> FindByAsync(EntityId id)
        {
            return await repository.FindByAsync(id);
        }

        public async Task<Travel> FindByNameAsync(EntityId pbs, StandardName name)
        {
            return await repository.FindByNameAsync(pbs, name);
        }

        public async Task<IEnumerable<Travel>> FindByPBSAsync(EntityId pbs)
        {
            return await repository.FindByPBSAsync(pbs);
        }

        public async Task<int> GetTravelCountAsync(EntityId pbs)
        {
            return await repository.GetTravelCountAsync(pbs);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedDestinationIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedDestinationIdsAsync(proposal, conflictedIds, sourceId);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedIndirectPoolIdsAsync(proposal, conflictedIds, sourceId);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedRateBandIdsAsync(proposal, conflictedIds, sourceId);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedResourceFieldValueIdsAsync(proposal, conflictedIds, sourceId);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedResourceIdsAsync(proposal, conflictedIds, sourceId);
        }
    }
}
