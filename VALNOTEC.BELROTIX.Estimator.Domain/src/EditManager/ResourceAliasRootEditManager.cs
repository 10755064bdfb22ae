using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The ResourceAlias store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class ResourceAliasRootEditManager : RootEditManager<IResourceAliasRepository>, IResourceAliasRepository
    {
        public ResourceAliasRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(ResourceAlias alias)
        {
            await repository.CreateAsync(alias);
            ThrowIfAny();
        }

        public async Task CreateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            await repository.CreateBatchAsync(aliases);
            ThrowIfAny();
        }

        public async Task DeleteAsync(IEnumerable<ResourceAlias> aggregates)
        {
            await repository.DeleteAsync(aggregates);
            ThrowIfAny();
        }

        public async Task UpdateAsync(ResourceAlias alias)
        {
            await repository.UpdateAsync(alias);
            ThrowIfAny();
        }

        public async Task UpdateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            await repository.UpdateBatchAsync(aliases);
            ThrowIfAny();
        }

        public async Task<bool> CanRenameAsync(ResourceAlias alias, StandardName name)
            => await repository.CanRenameAsync(alias, name);

        public async Task<IEnumerable<ResourceAlias>> FindAllAsync(EntityId proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<IEnumerable<ResourceAlias>> FindAllByIdsAsync(EntityId proposal, IEnumerable<EntityId> aliases)
            => await repository.FindAllByIdsAsync(proposal, aliases);

        public async Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldsAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldDefinitions)
            => await repository.FindAllByResourceFieldsAsync(proposal, resourceFieldDefinitions);

        public async Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldValuesAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldValues)
            => await repository.FindAllByResourceFieldValuesAsync(proposal, resourceFieldValues);

        public async Task<IEnumerable<ResourceAlias>> FindAllByResourcesAsync(EntityId proposal, IEnumerable<EntityId> resources)
            => await repository.FindAllByResourcesAsync(proposal, resources);

        public async Task<ResourceAlias> FindByAsync(EntityId id, IResourceAliasCache cache)
            => await repository.FindByAsync(id, cache);

        public async Task<ResourceAlias> FindByAsync(EntityId id)
            => await repository.FindByAsync(id);

        public async Task<ResourceAlias> FindByNameAsync(EntityId pbs, StandardName name)
            => await repository.FindByNameAsync(pbs, name);

        public async Task<IEnumerable<ResourceAlias>> FindByPBSAsync(EntityId pbs, IResourceAliasCache cache = null)
            => await repository.FindByPBSAsync(pbs, cache);

        public async Task<ResourceAlias> FindByResourceIdentityAsync(EntityId pbs, ResourceIdentity identity)
            => await repository.FindByResourceIdentityAsync(pbs, identity);

        public async Task<int> GetResourceAliasCountAsync(EntityId pbs)
            => await repository.GetResourceAliasCountAsync(pbs);

        public async Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => await repository.GetUnusedAccountingCalendarIdsAsync(proposal, conflictedIds, sourceId);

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
