/*
 * Guards every create, update and delete of resource estimates with the inherited workflow edit
 * check, and forwards all lookups directly to the wrapped repository. Single-item writes ask
 * CanEditAsync and are skipped silently when it returns false. Batch writes call BeginEditAsync
 * once for the whole set. Only the succeeded items are passed on to the repository, and the failed
 * results are handed to RecordFailed afterwards, so one refused estimate does not block the rest.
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
    public sealed class WorkflowResourceEstimateAssociatedUserEditManager : WorkflowAssociatedUserEditManager<ResourceEstimate>, IResourceEstimateRepository
    {
        /// <summary>
        /// Inner repository that performs storage; the constructor rejects null, so it is always
        /// set afterwards.
        /// </summary>
        private IResourceEstimateRepository repository;

        public WorkflowResourceEstimateAssociatedUserEditManager(IServiceProvider provider, IResourceEstimateRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(ResourceEstimate estimate)
        {
            if (await CanEditAsync(EditAction.Create, estimate))
            {
                await repository.CreateAsync(estimate);
            }
        }

        /// <summary>
        /// Example: five estimates where two are refused sends three to the repository's
        /// CreateBatchAsync and two failed results to RecordFailed.
        /// </summary>
        public async Task CreateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            var editResult = await BeginEditAsync(EditAction.Create, estimates.ToArray());
            await repository.CreateBatchAsync(editResult.GetSucceeded<ResourceEstimate>());
            // Runs only after the repository call completes, so a failing batch write leaves
            // refused items unrecorded.
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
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

        /// <summary>
        /// Same split as CreateBatchAsync but checked as EditAction.Update; refused estimates keep
        /// their stored values.
        /// </summary>
        public async Task UpdateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            var editResult = await BeginEditAsync(EditAction.Update, estimates.ToArray());
            await repository.UpdateBatchAsync(editResult.GetSucceeded<ResourceEstimate>());
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        /// <summary>
        /// This and every method below only read or look up data, so none of them calls the edit
        /// check.
        /// </summary>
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

        /// <summary>
        /// sourceId defaults to null and is forwarded as given, as are the conflicting ids.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedCurveIdsAsync(proposal, conflictedIds, sourceId);

        public async Task<bool> HasDiscrete(EntityId proposal)
            => await repository.HasDiscrete(proposal);
    }
}
