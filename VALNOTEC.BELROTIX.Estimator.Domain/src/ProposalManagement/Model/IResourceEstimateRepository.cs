/*
 * Storage contract for ResourceEstimate entities. They can be queried by id, by one or many task
 * ids, by PBS, by alias or across a whole proposal, and the proposal query can be narrowed to
 * given CurveKeys. Existence is checked by the pair of task and alias ids, and estimates with
 * discrete values can be tested for or listed per proposal. All writes, including delete, are
 * asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IResourceEstimateRepository : IRepository
    {
        Task<ResourceEstimate> FindByAsync(EntityId id);
        Task<IEnumerable<ResourceEstimate>> FindByTaskAsync(EntityId task);
        Task<IEnumerable<ResourceEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks);
        Task<IEnumerable<ResourceEstimate>> FindByPBSAsync(EntityId pbs);
        Task<IEnumerable<ResourceEstimate>> FindByAliasAsync(EntityId alias);
        Task<IEnumerable<ResourceEstimate>> FindAllAsync(EntityId proposal);
        /// <summary>
        /// Overload that narrows the proposal's estimates using the given curve keys.
        /// </summary>
        Task<IEnumerable<ResourceEstimate>> FindAllAsync(EntityId proposal, IEnumerable<CurveKey> curves);
        /// <summary>
        /// Same shape as the GetUnused methods of IResourceAliasRepository, here for curve ids;
        /// sourceId defaults to null.
        /// </summary>
        Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<bool> ExistsAsync(EntityId task, EntityId alias);
        /// <summary>
        /// HasDiscrete returns only a flag, while GetDiscretes loads the estimates. Neither name
        /// carries the Async suffix, although both return tasks.
        /// </summary>
        Task<bool> HasDiscrete(EntityId proposal);
        Task<IEnumerable<ResourceEstimate>> GetDiscretes(EntityId proposal);

        System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<ResourceEstimate> estimates);
        System.Threading.Tasks.Task CreateAsync(ResourceEstimate estimate);
        System.Threading.Tasks.Task UpdateAsync(ResourceEstimate estimate);
        System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<ResourceEstimate> estimates);
        System.Threading.Tasks.Task DeleteAsync(ResourceEstimate estimate);
    }
}
