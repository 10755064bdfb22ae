/*
 * Persists resource aliases through an Entity Framework context and answers queries about them,
 * part of a partial repository class. Writes turn each domain alias into a snapshot, map it to a
 * data row and stage it in the context's change tracker; nothing here saves the context. Updates
 * and deletes first remove the field-info rows that belong to an alias and are no longer wanted,
 * then change or remove the alias row itself. The three "unused" queries share ExtendedFilter to
 * keep only conflicted ids that no alias of the proposal references.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class ResourceAliasRepository : BaseContextProvider, IResourceAliasRepository
    {
        public async Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            // Collects the rate band ids referenced by the proposal's aliases; rows with a null
            // RateBandId are dropped in the query, so .Value is never read on null.
            IEnumerable<Guid> resourceAliasIds = (await Context.ResourceAliasSet.Where(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value && a.RateBandId != null).ToArrayAsync()).Select(a => a.RateBandId.Value);
            // Loads every rate band into memory and keeps those that are in conflictedIds but not
            // referenced. For example, if the conflicted ids are {A, B} and an alias uses B, only
            // A is returned. No sourceId is passed, so the alias-id check in ExtendedFilter is
            // skipped.
            return (await Context.RateBandSet.ToArrayAsync()).Where(r => ExtendedFilter(r.Id, r.Id, conflictedIds, resourceAliasIds)).Select(r => new EntityId(r.Id));
        }

        public async Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            // The proposal's resource field values come from the alias field-info rows rather than
            // from the alias rows, so several rows may give the same id.
            IEnumerable<Guid> resourceAliasIds = (await Context.AliasResourceFieldInfoSet.Where(i => i.ResourceAlias.ProposalBreakdownStructure.ProposalDataId == proposal.Value).ToArrayAsync()).Select(i => i.ResourceFieldValueId);
            return (await Context.ResourceFieldValueSet.ToArrayAsync()).Where(f => ExtendedFilter(f.Id, f.Id, conflictedIds, resourceAliasIds)).Select(r => new EntityId(r.Id));
        }

        /// <summary>
        /// Same rule, applied to accounting calendars. The aliases reference them through
        /// AccountingCalendarId.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            IEnumerable<Guid> resourceAliasIds = (await Context.ResourceAliasSet.Where(a => a.ProposalBreakdownStructure.ProposalDataId == proposal.Value && a.AccountingCalendarId != null).ToArrayAsync()).Select(a => a.AccountingCalendarId.Value);
            // As with rate bands, the whole calendar set is loaded and filtered in memory.
            return (await Context.AccountingCalendarSet.ToArrayAsync()).Where(a => ExtendedFilter(a.Id, a.Id, conflictedIds, resourceAliasIds)).Select(a => new EntityId(a.Id));
        }

        public virtual async Task<bool> CanRenameAsync(ResourceAlias alias, StandardName name)
        {
            if (alias is null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            if (name is null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Renaming is allowed only when no other alias in the same breakdown structure already
            // has the name. The alias's own row is excluded, so renaming it to its current name
            // returns true.
            return !await Context.ResourceAliasSet.AnyAsync(a => a.Name == name.Value && a.ProposalBreakdownStructureId == alias.ProposalBreakdownStructure.Value && a.Id != alias.Id.Value, CancellationToken.None);
        }

        public virtual async Task<int> GetResourceAliasCountAsync(EntityId pbs)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            // Counts the aliases directly under the given breakdown structure.
            return await Context.ResourceAliasSet.CountAsync(a => a.ProposalBreakdownStructureId == pbs.Value, CancellationToken.None);
        }

        public virtual async Task CreateAsync(ResourceAlias alias)
        {
            if (alias is null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            // Only stages the new row in the change tracker; it reaches the database when the
            // context is saved elsewhere.
            await Context.ResourceAliasSet.AddAsync(DataHelper.GetData(alias.GetSnapshot()), CancellationToken.None);
        }

        public virtual async Task CreateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }

            // Each alias is converted through its snapshot, so a null element would throw here
            // before anything is staged.
            List<ResourceAliasData> dataObjecs = aliases.Select(a => DataHelper.GetData(a.GetSnapshot())).ToList();

            await Context.ResourceAliasSet.AddRangeAsync(dataObjecs, CancellationToken.None);
        }

        public virtual async Task UpdateAsync(ResourceAlias alias)
        {
            if (alias is null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            // SingleAsync throws if no row has the alias id. Loading the row through the context
            // makes it tracked, so the mapping below becomes an update.
            ResourceAliasData data = await Context.ResourceAliasSet.Include(a => a.ResourceFields).SingleAsync(a => a.Id == alias.Id.Value, CancellationToken.None);

            Data.Proposal.ResourceAliasSnapshot snapshot = alias.GetSnapshot();

            // Field-info rows whose field is missing from the snapshot are marked for removal
            // before the snapshot is mapped onto the tracked row.
            this.RemoveDeletedExternalResourceFieldInfos(data.ResourceFields, snapshot);
            this.RemoveDeletedLocalResourceCustomFieldInfos(data.LocalResourceCustomFields, snapshot);

            DataHelper.Map(data, snapshot);
        }

        public virtual async Task UpdateBatchAsync(IEnumerable<ResourceAlias> aliases)
        {
            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }

            List<Guid> ids = aliases.Select(t => t.Id.Value).ToList();

            // Ids with no matching row are silently skipped, because only rows that were found are
            // processed.
            ResourceAliasData[] dataObjects = await Context.ResourceAliasSet.Include(a => a.ResourceFields).Where(d => ids.Any(id => id == d.Id)).ToArrayAsync(CancellationToken.None);

            // ToDictionary throws if two aliases share an id. Every loaded row's id came from this
            // same list, so each lookup below finds an entry.
            Dictionary<Guid, Data.Proposal.ResourceAliasSnapshot> actualData = aliases.Select(t => t.GetSnapshot()).ToDictionary(t => t.Id);

            foreach (ResourceAliasData data in dataObjects)
            {
                this.RemoveDeletedExternalResourceFieldInfos(data.ResourceFields, actualData[data.Id]);
                this.RemoveDeletedLocalResourceCustomFieldInfos(data.LocalResourceCustomFields, actualData[data.Id]);

                DataHelper.Map(data, actualData[data.Id]);
            }
        }

        public virtual Task DeleteAsync(IEnumerable<ResourceAlias> aliases)
        {
            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }

            // An empty sequence is a no-op and touches no set.
            if (aliases.Count() == 0)
            {
                return Task.CompletedTask;
            }

            IEnumerable<Guid> ids = aliases.Select(r => r.Id.Value);

            // Rows that point to the aliases (field infos, local custom field infos and resource
            // estimates) are dealt with before the alias rows are removed.
            ProcessHelpers.Delete(Context.AliasResourceFieldInfoSet, f => ids.Any(id => id == f.ResourceAliasId));
            ProcessHelpers.Delete(Context.AliasLocalResourceCustomFieldInfoSet, l => ids.Any(id => id == l.ResourceAliasId));
            ProcessHelpers.Delete(Context.ResourceEstimateSet, e => ids.Any(id => id == e.ResourceAliasId));

            // The query runs when RemoveRange enumerates it. The rows are only marked deleted and
            // go to the database on the next save.
            IEnumerable<ResourceAliasData> targetSet = Context.ResourceAliasSet.Where(r => ids.Any(id => id == r.Id)).AsEnumerable();

            Context.ResourceAliasSet.RemoveRange(targetSet);
            return Task.CompletedTask;
        }

        protected void RemoveDeletedExternalResourceFieldInfos(ICollection<AliasResourceFieldInfoData> targetList, Data.Proposal.ResourceAliasSnapshot snapshot)
        {
            IList<Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot> sourceList = snapshot.ResourceIdentity.ResourceFields;

            // Loads all of the alias's field-info rows, then keeps those whose ResourceFieldId
            // matches no snapshot field Definition. For example, stored fields {A, B, C} and
            // snapshot fields {A, C} remove B; an empty snapshot list removes all of them.
            IEnumerable<AliasResourceFieldInfoData> targets = Context.AliasResourceFieldInfoSet.Where(i => i.ResourceAliasId == snapshot.Id).ToList().Where(i => !sourceList.Any(v => v.Definition == i.ResourceFieldId));

            Context.AliasResourceFieldInfoSet.RemoveRange(targets);
        }

        protected void RemoveDeletedLocalResourceCustomFieldInfos(ICollection<AliasLocalResourceCustomFieldInfoData> targetList, Data.Proposal.ResourceAliasSnapshot snapshot)
        {
            IList<Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot> sourceList = snapshot.ResourceIdentity.LocalFields;

            // Same comparison for local custom fields, matched on LocalResourceCustomFieldId.
            IEnumerable<AliasLocalResourceCustomFieldInfoData> targets = Context.AliasLocalResourceCustomFieldInfoSet.Where(i => i.ResourceAliasId == snapshot.Id).ToList().Where(i => !sourceList.Any(v => v.Definition == i.LocalResourceCustomFieldId));

            Context.AliasLocalResourceCustomFieldInfoSet.RemoveRange(targets);
        }

        /// <summary>
        /// This is a lazy iterator: each row is converted to a domain alias only when the caller
        /// enumerates it.
        /// </summary>
        protected static IEnumerable<ResourceAlias> ConvertToResourceAlias(IEnumerable<ResourceAliasData> dtoSet)
        {
            foreach (ResourceAliasData dto in dtoSet)
            {
                yield return Domain.ProposalManagement.Model.ResourceAlias.FromSnapshot(DataHelper.GetSnapshot(dto));
            }
        }

        internal static bool ExtendedFilter(Guid aliasId, Guid? propertyId, IEnumerable<EntityId> conflictedIds, IEnumerable<Guid> localIds = null, EntityId sourceId = null)
        {
            // A missing property id never passes.
            if (propertyId.HasValue == false)
            {
                return false;
            }

            // The id must be one of the conflicted ids. A null conflictedIds makes Any throw.
            bool result = conflictedIds.Any(c => c.Value == propertyId.Value);

            if (localIds != null)
            {
                // When local ids are given, an id already used by the proposal is rejected.
                result = result && !localIds.Any(id => id == propertyId.Value);
            }

            if (sourceId != null)
            {
                // When a source id is given, the alias with that id is excluded.
                result = result && aliasId != sourceId.Value;
            }

            return result;
        }
    }
}
