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
    /// The ResourceEstimate store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class ResourceEstimateRootEditManager : RootEditManager<IResourceEstimateRepository>, IResourceEstimateRepository
    {
        public ResourceEstimateRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(ResourceEstimate estimate)
        {
            await repository.CreateAsync(estimate);
            ThrowIfAny();
        }

        public async Task CreateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            await repository.CreateBatchAsync(estimates);
            ThrowIfAny();
        }

        public async Task DeleteAsync(ResourceEstimate estimate)
        {
            await repository.DeleteAsync(estimate);
            ThrowIfAny();
        }

        public async Task UpdateAsync(ResourceEstimate estimate)
        {
            await repository.UpdateAsync(estimate);
            ThrowIfAny();
        }

        public async Task UpdateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            await repository.UpdateBatchAsync(estimates);
            ThrowIfAny();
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
