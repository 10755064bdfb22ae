using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The Travel store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TravelRootEditManager : RootEditManager<ITravelRepository>, ITravelRepository
    {
        public TravelRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(Travel travel)
        {
            await repository.CreateAsync(travel);
            ThrowIfAny();
        }

        public async Task CreateBatchAsync(IEnumerable<Travel> travels)
        {
            await repository.CreateBatchAsync(travels);
            ThrowIfAny();
        }

        public async Task DeleteAsync(IEnumerable<Travel> aggregates)
        {
            await repository.DeleteAsync(aggregates);
            ThrowIfAny();
        }

        public async Task UpdateAsync(Travel travel)
        {
            await repository.UpdateAsync(travel);
            ThrowIfAny();
        }

        public async Task UpdateBatchAsync(IEnumerable<Travel> travels)
        {
            await repository.UpdateBatchAsync(travels);
            ThrowIfAny();
        }

        public async Task<bool> ExistsAsync(EntityId pbs, StandardName name)
            => await repository.ExistsAsync(pbs, name);

        public async Task<IEnumerable<Travel>> FindAllAsync(EntityId proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<IEnumerable<Travel>> FindAllByTravelsAsync(EntityId proposal, IEnumerable<EntityId> travels)
            => await repository.FindAllByTravelsAsync(proposal, travels);

        public async Task<Travel> FindByAsync(EntityId id)
            => await repository.FindByAsync(id);

        public async Task<Travel> FindByNameAsync(EntityId pbs, StandardName name)
            => await repository.FindByNameAsync(pbs, name);

        public async Task<IEnumerable<Travel>> FindByPBSAsync(EntityId pbs)
            => await repository.FindByPBSAsync(pbs);

        public async Task<int> GetTravelCountAsync(EntityId pbs)
            => await repository.GetTravelCountAsync(pbs);

        public async Task<IEnumerable<EntityId>> GetUnusedDestinationIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedDestinationIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedIndirectPoolIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedRateBandIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedResourceFieldValueIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedResourceIdsAsync(proposal, conflictedIds, sourceId);
    }
}
