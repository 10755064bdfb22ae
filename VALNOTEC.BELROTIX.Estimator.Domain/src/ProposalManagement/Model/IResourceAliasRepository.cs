/*
 * Storage contract for ResourceAlias entities, which are scoped by a PBS id and by a proposal id.
 * Single lookups go by id, by name or by ResourceIdentity within a PBS. Bulk lookups filter a
 * proposal's aliases by alias ids, resource ids, resource field definitions or field values. The
 * GetUnused family takes a proposal and a set of conflicted ids and returns EntityIds. All writes
 * are asynchronous, in single and batch forms.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IResourceAliasRepository : IRepository, IRepository<ResourceAlias>
    {
        /// <summary>
        /// The cache is required here but optional in FindByPBSAsync, so one caller-owned
        /// IResourceAliasCache can be reused across both kinds of lookup.
        /// </summary>
        Task<ResourceAlias> FindByAsync(EntityId id, IResourceAliasCache cache);
        Task<ResourceAlias> FindByNameAsync(EntityId pbs, StandardName name);
        Task<IEnumerable<ResourceAlias>> FindByPBSAsync(EntityId pbs, IResourceAliasCache cache = null);
        Task<ResourceAlias> FindByResourceIdentityAsync(EntityId pbs, ResourceIdentity identity);
        Task<IEnumerable<ResourceAlias>> FindAllAsync(EntityId proposal);
        Task<IEnumerable<ResourceAlias>> FindAllByIdsAsync(EntityId proposal, IEnumerable<EntityId> aliases);
        Task<IEnumerable<ResourceAlias>> FindAllByResourcesAsync(EntityId proposal, IEnumerable<EntityId> resources);
        Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldsAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldDefinitions);
        Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldValuesAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldValues);
        /// <summary>
        /// The five GetUnused methods share one shape: a proposal id, a set of conflicted ids and
        /// an optional sourceId that defaults to null. Each returns EntityIds for a different kind
        /// of referenced item: resources, indirect pools, rate bands, resource field values or
        /// accounting calendars.
        /// </summary>
        Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
        Task<bool> CanRenameAsync(ResourceAlias alias, StandardName name);
        /// <summary>
        /// Returns only a count for one PBS, not the aliases themselves.
        /// </summary>
        Task<int> GetResourceAliasCountAsync(EntityId pbs);

        /// <summary>
        /// The full System.Threading.Tasks.Task name is needed because inside this namespace a bare
        /// Task resolves to the domain Task type used by ITaskRepository and ITaskCache.
        /// </summary>
        System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<ResourceAlias> aliases);
        System.Threading.Tasks.Task CreateAsync(ResourceAlias alias);
        System.Threading.Tasks.Task UpdateAsync(ResourceAlias alias);
        System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<ResourceAlias> aliases);
    }
}
