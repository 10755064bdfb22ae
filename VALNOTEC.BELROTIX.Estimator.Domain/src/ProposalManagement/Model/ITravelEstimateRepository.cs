/*
 * Storage contract for TravelEstimate entities, queried by id, by one or many task ids, by PBS, by
 * travel id or across a proposal. Existence is checked by the pair of task and travel ids, and
 * estimates with discrete values can be tested for or listed per proposal. All writes, including
 * delete, are asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITravelEstimateRepository : IRepository
    {
        Task<TravelEstimate> FindByAsync(EntityId id);
        Task<IEnumerable<TravelEstimate>> FindByTaskAsync(EntityId task);
        Task<IEnumerable<TravelEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks);
        Task<IEnumerable<TravelEstimate>> FindByPBSAsync(EntityId pbs);
        Task<IEnumerable<TravelEstimate>> FindByTravelAsync(EntityId travel);
        Task<IEnumerable<TravelEstimate>> FindAllAsync(EntityId proposal);
        /// <summary>
        /// Same shape as the curve-id method of IResourceEstimateRepository; sourceId defaults to
        /// null.
        /// </summary>
        Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<bool> ExistsAsync(EntityId task, EntityId travel);
        /// <summary>
        /// Returns only a flag, while GetDiscretes loads the estimates themselves.
        /// </summary>
        Task<bool> HasDiscrete(EntityId proposal);
        Task<IEnumerable<TravelEstimate>> GetDiscretes(EntityId proposal);

        System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<TravelEstimate> estimates);
        System.Threading.Tasks.Task CreateAsync(TravelEstimate estimate);
        System.Threading.Tasks.Task UpdateAsync(TravelEstimate estimate);
        System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<TravelEstimate> estimates);
        System.Threading.Tasks.Task DeleteAsync(TravelEstimate estimate);
    }
}
