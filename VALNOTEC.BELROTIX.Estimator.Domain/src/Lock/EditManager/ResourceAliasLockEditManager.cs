/*
 * Wraps an IResourceAliasRepository so that resource-alias writes go through the lock checks of
 * the LockEditManager base before reaching the inner repository, while lookups pass straight
 * through. Single-item create and update ask CanEditAsync and silently do nothing when it returns
 * false. Batch create, update and delete call BeginEditAsync once for the whole set. They write
 * only the aliases it reports as succeeded, then hand the failed results to RecordFailed. Which
 * edit strategy the base class uses is chosen per action by GetEditStrategy.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// All interface members are implemented explicitly, so callers reach this lock-aware behaviour
    /// only through an IResourceAliasRepository or IRepository&lt;ResourceAlias&gt; reference.
    /// </summary>
    public sealed class ResourceAliasLockEditManager
        : LockEditManager<ResourceAlias>, IResourceAliasRepository
    {
        /// <summary>
        /// Inner repository that performs the actual persistence and every read. It is required
        /// non-null at construction.
        /// </summary>
        private IResourceAliasRepository repository;

        public ResourceAliasLockEditManager(IServiceProvider provider,
            IResourceAliasRepository repository)
            : base(provider)
        {
            this.repository = repository ??
                throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Create gets the create strategy; every other action, including Update and Delete, falls
        /// through to the edit strategy.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(EditAction action)
        {
            return action == EditAction.Create ?
                (IEditStrategy)new ResourceAliasLockCreateStrategy(provider) :
                (IEditStrategy)new ResourceAliasLockEditStrategy(provider);
        }

        #region IResourceAliasRepository Members
        /// <summary>
        /// When the lock check refuses, the method returns normally without writing, so callers get
        /// no exception or flag for a skipped create.
        /// </summary>
        async Task IResourceAliasRepository.CreateAsync(ResourceAlias alias)
        {
            if (await CanEditAsync(EditAction.Create, alias))
                await repository.CreateAsync(alias);
        }

        /// <summary>
        /// The input is materialized once with ToArray so BeginEditAsync sees a fixed set; a null
        /// sequence throws from ToArray before any lock work.
        /// </summary>
        async Task IResourceAliasRepository.CreateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            var editResult = await BeginEditAsync(EditAction.Create, aliases.ToArray());
            // Only aliases that passed the lock check are written. For example, with five aliases
            // of which two are locked, three reach the inner repository.
            await repository.CreateBatchAsync(editResult.GetSucceeded<ResourceAlias>());
            var failed = editResult.GetFailed<LockBeginEditResult>().ToArray();
            // Failures are recorded after the inner write, so an exception thrown by the
            // repository leaves them unrecorded.
            RecordFailed(failed);
        }

        /// <summary>
        /// DeleteAsync is a member of IRepository&lt;ResourceAlias&gt;, so it is implemented
        /// against that interface. The same succeed-then-record pattern as the batch create
        /// applies.
        /// </summary>
        async Task IRepository<ResourceAlias>.DeleteAsync(IEnumerable<ResourceAlias> aggregates)
        {
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());
            // The cast selects the IRepository<ResourceAlias> member on the inner repository,
            // since that is where DeleteAsync is declared.
            await ((IRepository<ResourceAlias>)repository).DeleteAsync(editResult.GetSucceeded<ResourceAlias>());
            var failed = editResult.GetFailed<LockBeginEditResult>().ToArray();
            RecordFailed(failed);
        }

        /// <summary>
        /// Like the single create, a refused lock check skips the update silently.
        /// </summary>
        async Task IResourceAliasRepository.UpdateAsync(ResourceAlias alias)
        {
            if (await CanEditAsync(EditAction.Update, alias))
                await repository.UpdateAsync(alias);
        }

        /// <summary>
        /// Same flow as the batch create, using the Update action so the edit strategy rather than
        /// the create strategy is applied.
        /// </summary>
        async Task IResourceAliasRepository.UpdateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            var editResult = await BeginEditAsync(EditAction.Update, aliases.ToArray());
            await repository.UpdateBatchAsync(editResult.GetSucceeded<ResourceAlias>());
            var failed = editResult.GetFailed<LockBeginEditResult>().ToArray();
            RecordFailed(failed);
        }
        #endregion

        #region IResourceAliasRepository Members
        /// <summary>
        /// Reads and queries below apply no lock checks and return the inner repository's results
        /// unchanged.
        /// </summary>
        async Task<bool> IResourceAliasRepository.CanRenameAsync(ResourceAlias alias, SharedKernel.ValueObjects.StandardName name)
        {
            return await repository.CanRenameAsync(alias, name);
        }

        async Task<IEnumerable<ResourceAlias>> IResourceAliasRepository.FindAllAsync(SharedKernel.ValueObjects.EntityId proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        async Task<IEnumerable<ResourceAlias>> IResourceAliasRepository.FindAllByIdsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> aliases)
        {
            return await repository.FindAllByIdsAsync(proposal, aliases);
        }

        async Task<IEnumerable<ResourceAlias>> IResourceAliasRepository.FindAllByResourceFieldsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> resourceFieldDefinitions)
        {
            return await repository.FindAllByResourceFieldsAsync(proposal, resourceFieldDefinitions);
        }

        async Task<IEnumerable<ResourceAlias>> IResourceAliasRepository.FindAllByResourceFieldValuesAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> resourceFieldValues)
        {
            return await repository.FindAllByResourceFieldValuesAsync(proposal, resourceFieldValues);
        }

        async Task<IEnumerable<ResourceAlias>> IResourceAliasRepository.FindAllByResourcesAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> resources)
        {
            return await repository.FindAllByResourcesAsync(proposal, resources);
        }

        async Task<ResourceAlias> IResourceAliasRepository.FindByAsync(SharedKernel.ValueObjects.EntityId id, IResourceAliasCache cache)
        {
            return await repository.FindByAsync(id, cache);
        }

        /// <summary>
        /// The cast selects the IRepository&lt;ResourceAlias&gt; overload of FindByAsync, which
        /// takes no cache, rather than the IResourceAliasRepository overload above.
        /// </summary>
        async Task<ResourceAlias> IRepository<ResourceAlias>.FindByAsync(SharedKernel.ValueObjects.EntityId id)
        {
            return await ((IRepository<ResourceAlias>)repository).FindByAsync(id);
        }

        async Task<ResourceAlias> IResourceAliasRepository.FindByNameAsync(SharedKernel.ValueObjects.EntityId pbs, SharedKernel.ValueObjects.StandardName name)
        {
            return await repository.FindByNameAsync(pbs, name);
        }

        async Task<IEnumerable<ResourceAlias>> IResourceAliasRepository.FindByPBSAsync(SharedKernel.ValueObjects.EntityId pbs, IResourceAliasCache cache)
        {
            return await repository.FindByPBSAsync(pbs, cache);
        }

        async Task<ResourceAlias> IResourceAliasRepository.FindByResourceIdentityAsync(SharedKernel.ValueObjects.EntityId pbs, ResourceIdentity identity)
        {
            return await repository.FindByResourceIdentityAsync(pbs, identity);
        }

        async Task<int> IResourceAliasRepository.GetResourceAliasCountAsync(SharedKernel.ValueObjects.EntityId pbs)
        {
            return await repository.GetResourceAliasCountAsync(pbs);
        }

        /// <summary>
        /// The GetUnused methods forward the proposal, conflicted ids and source id unchanged, so
        /// any filtering they do happens entirely in the inner repository.
        /// </summary>
        async Task<IEnumerable<SharedKernel.ValueObjects.EntityId>> IResourceAliasRepository.GetUnusedAccountingCalendarIdsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> conflictedIds, SharedKernel.ValueObjects.EntityId sourceId)
        {
            return await repository.GetUnusedAccountingCalendarIdsAsync(proposal, conflictedIds, sourceId);
        }

        async Task<IEnumerable<SharedKernel.ValueObjects.EntityId>> IResourceAliasRepository.GetUnusedIndirectPoolIdsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> conflictedIds, SharedKernel.ValueObjects.EntityId sourceId)
        {
            return await repository.GetUnusedIndirectPoolIdsAsync(proposal, conflictedIds, sourceId);
        }

        async Task<IEnumerable<SharedKernel.ValueObjects.EntityId>> IResourceAliasRepository.GetUnusedRateBandIdsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> conflictedIds, SharedKernel.ValueObjects.EntityId sourceId)
        {
            return await repository.GetUnusedRateBandIdsAsync(proposal, conflictedIds, sourceId);
        }

        async Task<IEnumerable<SharedKernel.ValueObjects.EntityId>> IResourceAliasRepository.GetUnusedResourceFieldValueIdsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> conflictedIds, SharedKernel.ValueObjects.EntityId sourceId)
        {
            return await repository.GetUnusedResourceFieldValueIdsAsync(proposal, conflictedIds, sourceId);
        }

        async Task<IEnumerable<SharedKernel.ValueObjects.EntityId>> IResourceAliasRepository.GetUnusedResourceIdsAsync(SharedKernel.ValueObjects.EntityId proposal, IEnumerable<SharedKernel.ValueObjects.EntityId> conflictedIds, SharedKernel.ValueObjects.EntityId sourceId)
        {
            return await repository.GetUnusedResourceIdsAsync(proposal, conflictedIds, sourceId);
        }
        #endregion
    }
}
