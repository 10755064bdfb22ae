using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The TravelEstimate store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TravelEstimateRootEditManager : RootEditManager<ITravelEstimateRepository>, ITravelEstimateRepository
    {
        public TravelEstimateRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(TravelEstimate estimate)
        {
            await repository.CreateAsync(estimate);
            ThrowIfAny();
        }

        public async Task CreateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            await repository.CreateBatchAsync(estimates);
            ThrowIfAny();
        }

        public async Task DeleteAsync(TravelEstimate estimate)
        {
            await repository.DeleteAsync(estimate);
            ThrowIfAny();
        }

        public async Task UpdateAsync(TravelEstimate estimate)
        {
            await repository.UpdateAsync(estimate);
            ThrowIfAny();
        }

        public async Task UpdateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            await repository.UpdateBatchAsync(estimates);
            ThrowIfAny();
        }

        public async Task<bool> ExistsAsync(EntityId task, EntityId travel)
            => await repository.ExistsAsync(task, travel);

        public async Task<IEnumerable<TravelEstimate>> FindAllAsync(EntityId proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<TravelEstimate> FindByAsync(EntityId id)
            => await repository.FindByAsync(id);

        public async Task<IEnumerable<TravelEstimate>> FindByPBSAsync(EntityId pbs)
            => await repository.FindByPBSAsync(pbs);

        public async Task<IEnumerable<TravelEstimate>> FindByTaskAsync(EntityId task)
            => await repository.FindByTaskAsync(task);

        public async Task<IEnumerable<TravelEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks)
            => await repository.FindByTasksAsync(tasks);

        public async Task<IEnumerable<TravelEstimate>> FindByTravelAsync(EntityId travel)
            => await repository.FindByTravelAsync(travel);

        public async Task<IEnumerable<TravelEstimate>> GetDiscretes(EntityId proposal)
            => await repository.GetDiscretes(proposal);

        public async Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedCurveIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<bool> HasDiscrete(EntityId proposal)
            => await repository.HasDiscrete(proposal);
    }
}
