/*
 * Wraps a travel estimate repository so that create, update and delete are gated by the
 * associated-user edit check, while queries forward directly to the wrapped repository with no
 * check. Single-item writes proceed only when CanEditAsync allows them and are otherwise skipped
 * quietly. Batch create and update send only the allowed estimates to the repository and then pass
 * the refused results to RecordFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    /// <summary>
    /// Implements only ITravelEstimateRepository, so it can stand in wherever that interface is
    /// injected.
    /// </summary>
    public sealed class WorkflowTravelEstimateAssociatedUserEditManager : WorkflowAssociatedUserEditManager<TravelEstimate>, ITravelEstimateRepository
    {
        /// <summary>
        /// Performs all actual persistence once the check has passed.
        /// </summary>
        private ITravelEstimateRepository repository;

        public WorkflowTravelEstimateAssociatedUserEditManager(IServiceProvider provider, ITravelEstimateRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(TravelEstimate estimate)
        {
            // A refused estimate is dropped without an exception being thrown here.
            if (await CanEditAsync(EditAction.Create, estimate))
            {
                await repository.CreateAsync(estimate);
            }
        }

        public async Task CreateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            // Materialising once keeps the sequence from being enumerated again during the edit
            // check.
            var editResult = await BeginEditAsync(EditAction.Create, estimates.ToArray());

            // For example, with four estimates of which two are refused, the repository receives
            // two and the other two are recorded as failures.
            await repository.CreateBatchAsync(editResult.GetSucceeded<TravelEstimate>());
            // Recording happens only after the repository write completes, so a failing write
            // leaves refused items unrecorded.
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        public async Task DeleteAsync(TravelEstimate estimate)
        {
            // Deletion here is per estimate, unlike the batch delete in the travel manager.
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

            // Refused estimates are excluded; an all-refused batch sends an empty sequence.
            await repository.UpdateBatchAsync(editResult.GetSucceeded<TravelEstimate>());
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        public async Task<bool> ExistsAsync(EntityId task, EntityId travel)
        {
            // Query methods from here down carry no edit check and return the wrapped repository's
            // result unchanged.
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
            // sourceId, including its null default, is passed through unchanged.
            return await repository.GetUnusedCurveIdsAsync(proposal, conflictedIds, sourceId);
        }

        public async Task<bool> HasDiscrete(EntityId proposal)
        {
            return await repository.HasDiscrete(proposal);
        }
    }
}
