using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class ResourceAliasRepository : BaseContextProvider, IResourceAliasRepository
    {
        public ResourceAliasRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual Task<ResourceAlias> FindByAsync(EntityId id)
        {
            return FindByAsync(id, null);
        }

        public virtual async Task<ResourceAlias> FindByAsync(EntityId id, IResourceAliasCache cache)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (cache != null && cache.Exists(id))
                return cache[id];

            var data = await GetQueryableAliases().SingleOrDefaultAsync(a => a.Id == id.Value);

            return data == null ? null : Convert(data, cache);
        }

        /// <summary>
        /// Names are unique within a breakdown structure element.
        /// </summary>
        public virtual async Task<ResourceAlias> FindByNameAsync(EntityId pbs, StandardName name)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var data = await GetQueryableAliases().FirstOrDefaultAsync(a => a.ProposalBreakdownStructureId == pbs.Value && a.Name == name.Value);

            return data == null ? null : Convert(data, null);
        }

        public virtual async Task<IEnumerable<ResourceAlias>> FindByPBSAsync(EntityId pbs, IResourceAliasCache cache = null)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            return await GetAliasesAsync(a => a.ProposalBreakdownStructureId == pbs.Value, cache);
        }

        /// <summary>
        /// The alias of the element whose resource identity (resource, indirect pool, rate band,
        /// calendar and field values) equals the given one; null when none does.
        /// </summary>
        public virtual async Task<ResourceAlias> FindByResourceIdentityAsync(EntityId pbs, ResourceIdentity identity)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            if (identity == null)
                throw new ArgumentNullException(nameof(identity));

            return (await GetAliasesAsync(a => a.ProposalBreakdownStructureId == pbs.Value, null))
                .FirstOrDefault(a => identity.Equals(a.Identity));
        }

        public virtual async Task<IEnumerable<ResourceAlias>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            return await GetAliasesAsync(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value, null);
        }

        public virtual async Task<IEnumerable<ResourceAlias>> FindAllByIdsAsync(EntityId proposal, IEnumerable<EntityId> aliases)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var ids = aliases.Select(a => a.Value).ToList();

            return await GetAliasesAsync(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value && ids.Contains(a.Id), null);
        }

        public virtual async Task<IEnumerable<ResourceAlias>> FindAllByResourcesAsync(EntityId proposal, IEnumerable<EntityId> resources)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var ids = resources.Select(r => r.Value).ToList();

            return await GetAliasesAsync(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value && ids.Contains(a.ResourceId), null);
        }

        public virtual async Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldsAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldDefinitions)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var ids = resourceFieldDefinitions.Select(r => r.Value).ToList();

            return await GetAliasesAsync(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                && a.ResourceFields.Any(f => ids.Contains(f.ResourceFieldId)), null);
        }

        public virtual async Task<IEnumerable<ResourceAlias>> FindAllByResourceFieldValuesAsync(EntityId proposal, IEnumerable<EntityId> resourceFieldValues)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var ids = resourceFieldValues.Select(r => r.Value).ToList();

            return await GetAliasesAsync(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                && a.ResourceFields.Any(f => ids.Contains(f.ResourceFieldValueId)), null);
        }

        public Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => GetConflictsAliases(proposal, conflictedIds, sourceId);

        public Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
            => CheckConflictedAssigneeAsync(proposal, conflictedIds, sourceId);

        private ResourceAlias Convert(ResourceAliasData data, IResourceAliasCache cache)
        {
            var id = new EntityId(data.Id);
            if (cache != null && cache.Exists(id))
                return cache[id];

            var alias = ResourceAlias.Factory.CreateFrom(DataHelper.GetSnapshot(data));
            cache?.Add(id, alias);

            return alias;
        }

        private async Task<IEnumerable<ResourceAlias>> GetAliasesAsync(Expression<Func<ResourceAliasData, bool>> filter, IResourceAliasCache cache)
        {
            return (await GetQueryableAliases().Where(filter).ToListAsync())
                .Select(a => Convert(a, cache))
                .ToList();
        }

        /// <summary>
        /// An alias snapshot reads its element (for the proposal), its resource identity parts and
        /// its field values.
        /// </summary>
        private IQueryable<ResourceAliasData> GetQueryableAliases()
        {
            return Context.ResourceAliasSet
                .Include(a => a.ProposalBreakdownStructure)
                .Include(a => a.Resource)
                .Include(a => a.IndirectPool)
                .Include(a => a.RateBand)
                .Include(a => a.AccountingCalendar)
                .Include(a => a.ResourceFields).ThenInclude(f => f.ResourceFieldValue)
                .Include(a => a.LocalResourceCustomFields)
                .AsSplitQuery();
        }
    }
}
