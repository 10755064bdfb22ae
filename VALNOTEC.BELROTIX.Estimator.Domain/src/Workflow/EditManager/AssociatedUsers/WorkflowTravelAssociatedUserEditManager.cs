/*
 * Wraps a travel repository so that create, update and delete pass through the associated-user
 * edit check first, while every read or query method forwards straight to the wrapped repository
 * with no check. Single-item writes are silently skipped when the check refuses them. Batch writes
 * split the aggregates: the allowed ones go to the repository in one call, and the refused ones
 * are handed to RecordFailed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    /// <summary>
    /// Callers receive this in place of the plain repository, so ITravelRepository and
    /// IRepository&lt;Travel&gt; consumers get the check without code changes.
    /// </summary>
    public sealed class WorkflowTravelAssociatedUserEditManager : WorkflowAssociatedUserEditManager<Travel>, ITravelRepository, IRepository<Travel>
    {
        /// <summary>
        /// The wrapped store that performs all actual reads and writes.
        /// </summary>
        private ITravelRepository repository;

        public WorkflowTravelAssociatedUserEditManager(IServiceProvider provider, ITravelRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(Travel travel)
        {
            // When the check fails, nothing is written and no exception is raised here.
            if (await CanEditAsync(EditAction.Create, travel))
            {
                await repository.CreateAsync(travel);
            }
        }

        public async Task CreateBatchAsync(IEnumerable<Travel> travels)
        {
            // The enumerable is materialised once, so a lazy sequence is not enumerated again by
            // later steps.
            var editResult = await BeginEditAsync(EditAction.Create, travels.ToArray());

            // Only allowed travels are created; for example, with three travels of which one is
            // refused, two are written and one is recorded.
            await repository.CreateBatchAsync(editResult.GetSucceeded<Travel>());
            // Runs after the repository write, so if that write throws, the refused travels are
            // never recorded.
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        /// <summary>
        /// Unlike the other deletes, this one works on a batch and follows the same
        /// split-and-record path as the batch create.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<Travel> aggregates)
        {
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());

            await repository.DeleteAsync(editResult.GetSucceeded<Travel>());
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        public async Task UpdateAsync(Travel travel)
        {
            // Same silent skip as CreateAsync when the user is not associated.
            if (await CanEditAsync(EditAction.Update, travel))
            {
                await repository.UpdateAsync(travel);
            }
        }

        public async Task UpdateBatchAsync(IEnumerable<Travel> travels)
        {
            var editResult = await BeginEditAsync(EditAction.Update, travels.ToArray());

            // An all-refused batch still reaches the repository, with an empty sequence.
            await repository.UpdateBatchAsync(editResult.GetSucceeded<Travel>());
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        /// <summary>
        /// Reads bypass the associated-user check; anyone reaching this wrapper can query.
        /// </summary>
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

        /// <summary>
        /// Forwards sourceId unchanged, including its null default.
        /// </summary>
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
