/*
 * Wraps the resource alias repository so that every create, update and delete passes the workflow
 * associated-user edit check of the base class. Queries, rename checks and unused-id lookups are
 * forwarded unchanged. Single-item writes call CanEditAsync and quietly skip the repository when
 * denied. Batch writes call BeginEditAsync once for the whole array, send only the aliases that
 * passed to the matching batch repository method, and then pass the rejected results to
 * RecordFailed.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowResourceAliasAssociatedUserEditManager : WorkflowAssociatedUserEditManager<ResourceAlias>, IResourceAliasRepository
    {
        /// <summary>
        /// The wrapped store; it is non-null after construction, because the constructor throws on
        /// null.
        /// </summary>
        private IResourceAliasRepository repository;

        public WorkflowResourceAliasAssociatedUserEditManager(IServiceProvider provider, IResourceAliasRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(ResourceAlias alias)
        {
            // A denied create returns without an exception and without touching the repository.
            if (await CanEditAsync(EditAction.Create, alias))
            {
                await repository.CreateAsync(alias);
            }
        }

        public async Task CreateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            // The input is materialized once, so the check and the result refer to the same items.
            // With five aliases and two denied, CreateBatchAsync receives three and RecordFailed
            // receives two.
            var editResult = await BeginEditAsync(EditAction.Create, aliases.ToArray());

            // The repository is called even when nothing passed, since no count check sits before
            // this call.
            await repository.CreateBatchAsync(editResult.GetSucceeded<ResourceAlias>());

            // Recording happens after the write returns; if the repository throws, the failed
            // results are not recorded.
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        public async Task DeleteAsync(IEnumerable<ResourceAlias> aggregates)
        {
            // Deletes follow the same check, write and record order as the batch create, using
            // EditAction.Delete; a null sequence throws at ToArray.
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());

            await repository.DeleteAsync(editResult.GetSucceeded<ResourceAlias>());

            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        public async Task UpdateAsync(ResourceAlias alias)
        {
            // Checked as an update; a denied alias is left unwritten with no exception.
            if (await CanEditAsync(EditAction.Update, alias))
            {
                await repository.UpdateAsync(alias);
            }
        }

        public async Task UpdateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            // Batch counterpart of UpdateAsync, keeping the same order of check, write and record
            // as the other batch methods.
            var editResult = await BeginEditAsync(EditAction.Update, aliases.ToArray());

            await repository.UpdateBatchAsync(editResult.GetSucceeded<ResourceAlias>());

            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        /// <summary>
        /// Only asks the repository whether the new name is allowed; it runs no edit check and
        /// changes nothing.
        /// </summary>
        public async Task<bool> CanRenameAsync(ResourceAlias alias, StandardName name)
        {
            return await repository.CanRenameAsync(alias, name);
        }

        public async Task<IEnumerable<ResourceAlias>> FindAllAsync(EntityId proposal)
        {
            // Reads never pass through the edit check, so a user who is denied writes can still
            // list and find aliases.
            return await repository.FindAllAsync(proposal);
        }

        public async Task<IEnumerable<ResourceAlias>> FindAllByIdsAsync(EntityId proposal, IEnumerable<EntityId> aliases)
        {
            return await repository.FindAllByIdsAsync(proposal, aliases);
        }

        public async Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldsAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldDefinitions)
        {
            return await repository.FindAllByResourceFieldsAsync(proposal, resourceFieldDefinitions);
        }

        public async Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldValuesAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldValues)
        {
            return await repository.FindAllByResourceFieldValuesAsync(proposal, resourceFieldValues);
        }

        public async Task<IEnumerable<ResourceAlias>> FindAllByResourcesAsync(EntityId proposal, IEnumerable<EntityId> resources)
        {
            return await repository.FindAllByResourcesAsync(proposal, resources);
        }

        /// <summary>
        /// The two FindByAsync overloads differ only in whether a cache is passed; both forward the
        /// arguments untouched.
        /// </summary>
        public async Task<ResourceAlias> FindByAsync(EntityId id, IResourceAliasCache cache)
        {
            return await repository.FindByAsync(id, cache);
        }

        public async Task<ResourceAlias> FindByAsync(EntityId id)
        {
            return await repository.FindByAsync(id);
        }

        public async Task<ResourceAlias> FindByNameAsync(EntityId pbs, StandardName name)
        {
            return await repository.FindByNameAsync(pbs, name);
        }

        /// <summary>
        /// The cache defaults to null and is passed on as is; what null means is left to the
        /// repository.
        /// </summary>
        public async Task<IEnumerable<ResourceAlias>> FindByPBSAsync(EntityId pbs, IResourceAliasCache cache = null)
        {
            return await repository.FindByPBSAsync(pbs, cache);
        }

        public async Task<ResourceAlias> FindByResourceIdentityAsync(EntityId pbs, ResourceIdentity identity)
        {
            return await repository.FindByResourceIdentityAsync(pbs, identity);
        }

        public async Task<int> GetResourceAliasCountAsync(EntityId pbs)
        {
            return await repository.GetResourceAliasCountAsync(pbs);
        }

        /// <summary>
        /// Each unused-id query takes the proposal, the conflicted ids and an optional source id
        /// and forwards them untouched, so sourceId stays null when omitted.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            return await repository.GetUnusedAccountingCalendarIdsAsync(proposal, conflictedIds, sourceId);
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
