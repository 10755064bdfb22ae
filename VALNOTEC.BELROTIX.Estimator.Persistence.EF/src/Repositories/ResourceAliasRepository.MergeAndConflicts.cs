/*
 * Reconciles a client's batch of resource aliases with the database and answers conflict queries
 * for a proposal. MergeAsync first loads every related resource, pool, rate band, field value and
 * calendar into the context, so the later FindAsync lookups can resolve them. It then stages
 * inserts, removals and navigation fixes, and saves once at the end. GetConflictedIdsAsync
 * compares stored aliases with client-reported conflicts in memory, while GetConflictsAsync
 * reports none. Ids flattens every id an alias refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mappers.ProjectMappers.Breakdown;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class ResourceAliasRepository : BaseContextProvider, IResourceAliasRepository
    {
        /// <summary>
        /// Returns the ids of stored aliases that ExtendedFilter accepts, judged against the
        /// client's conflicted ids, the proposal's local resource ids and the source id.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetConflictedIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId)
        {
            // Evaluate conflicts reported by client against all local records.
            // Records are selected from database and then evaluated locally and partially.

            var localData = await context.ResourceAlias
                                .Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                                .Select(e => e.ResourceId)
                                .ToListAsync();

            // Makes a second in-memory list of the proposal's resource ids, which is what
            // ExtendedFilter receives.
            var localIds = localData.Select(id => id).ToList();

            var conflictedIdList = conflictedIds.Select(id => id.Value);

            // This query has no proposal filter, so it reads the Id and ResourceId of every alias
            // in the table.
            var result = await context.ResourceAlias
                                .Select(e => new
                                {
                                    e.Id,
                                    e.ResourceId
                                })
                                .ToArrayAsync();

            // The Where is deferred, so ExtendedFilter runs each time the caller enumerates the
            // result, not inside this await.
            return result
                    .Where(e => ExtendedFilter(e.Id, e.ResourceId, conflictedIds, localIds, sourceId))
                    .Select(e => new EntityId(e.Id));
        }

        /// <summary>
        /// Completes at once with an empty list, so callers always see no conflicts.
        /// </summary>
        public Task<IEnumerable<EntityId>> GetConflictsAsync(EntityId proposal, EntityId sourceId)
        {
            // Select records changed in database and those in client to dectect conflicts.
            // However disabled as it does not produce reliable evaluation for all previous
            // rows (not yet fetched to client). To check conflicted existin rows, last
            // effective update date must be tracked and possibly stored remotely!

            return Task.FromResult<IEnumerable<EntityId>>(new List<EntityId>());
        }

        public override async Task MergeAsync(
            IEnumerable<ResourceAlias> added, IEnumerable<ResourceAlias> modified,
            IEnumerable<ResourceAlias> deleted
        )
        {
            // Called before anything else in the merge. The id arrays and loads below read the
            // same added, modified and deleted sequences.
            AttachForMerge(added, modified, deleted);

            // These arrays come from added and modified aliases only, and keep duplicates. Deleted
            // aliases enter the filters further down.
            var resources = added.Select(e => e.ResourceId).Concat(modified.Select(e => e.ResourceId)).ToArray();
            var indirectPools = added.Select(e => e.IndirectPoolId).Concat(modified.Select(e => e.IndirectPoolId)).ToArray();
            var rateBands = added.Select(e => e.RateBandId).Concat(modified.Select(e => e.RateBandId)).ToArray();
            var fieldValues = added.Select(e => e.FieldInfo).Concat(modified.Select(e => e.FieldInfo)).SelectMany(a => a).Select(f => f.FieldValueId).ToArray();
            var calendars = added.Select(e => e.AccountingCalendarId).Concat(modified.Select(e => e.AccountingCalendarId)).ToArray();

            var dbset = context.Set<ResourceAliasData>();

            // ra is an unexecuted query over stored aliases whose Id matches an added alias, and
            // it runs again at each use below.
            var ra = dbset.Where(e => added.Any(r => e.Id == r.Id));
            var ma = dbset.Where(e => modified.Any(m => e.Id == m.Id));
            // New data rows are built here but enter the set only after the loads and the
            // null-resource cleanup.
            var na = added.Select(ToData).ToArray();

            Expression<Func<ResourceData,bool>> resourcefilter = e => resources.Any(r => e.Id == r.Value);
            Expression<Func<IndirectPoolData?, bool>> poolfilter = e => indirectPools.Any(i => e.Id == i.Value);
            Expression<Func<RateBandData?, bool>> regionfilter = e => rateBands.Any(f => e.Id == f.Value);
            Expression<Func<AliasResourceFieldInfoData?, bool>> fieldfilter = e => fieldValues.Any(f => e.ResourceFieldValueId == f.Value);
            Expression<Func<AccountingCalendarData,bool>> calendarfilter = e => calendars.Any(c => e.Id == c.Value);

            // The second group of filters widens each load. Besides the ids above, it matches rows
            // linked to added, modified or deleted aliases, so rows tied to deletions are tracked
            // too.
            Expression<Func<ResourceAliasData,bool>> rmadfilter = e => resources.Any(r => e.ResourceId == r.Value) ||
                added.Any(r => e.Id == r.Id) || modified.Any(r => e.Id == r.Id) ||
                deleted.Any(r => e.ResourceId == r.ResourceId);

            Expression<Func<IndirectPoolData, bool>> irmadfilter = e => indirectPools.Any(r => e.Id == r.Value) ||
                added.Any(r => e.Id == r.IndirectPoolId) || modified.Any(r => e.Id == r.IndirectPoolId) ||
                deleted.Any(r => e.Id == r.IndirectPoolId);

            Expression<Func<RateBandData,bool>> brmadfilter = e => rateBands.Any(r => e.Id == r.Value) ||
                added.Any(r => e.Id == r.RateBandId) || modified.Any(r => e.Id == r.RateBandId) ||
                deleted.Any(r => e.Id == r.RateBandId);

            Expression<Func<AliasResourceFieldInfoData,bool>> frmadfilter = e => fieldValues.Any(r => e.ResourceFieldValueId == r.Value) ||
                (added.Any(r => r.FieldInfo.Any(i => e.ResourceFieldValueId == i.FieldValueId))) ||
                (modified.Any(r => r.FieldInfo.Any(i => e.ResourceFieldValueId == i.FieldValueId))) ||
                (deleted.Any(r => r.FieldInfo.Any(i => e.ResourceFieldValueId == i.FieldValueId)));

            Expression<Func<AccountingCalendarData,bool>> crmadfilter = e => calendars.Any(r => e.Id == r.Value) ||
                added.Any(r => e.Id == r.AccountingCalendarId) || modified.Any(r => e.Id == r.AccountingCalendarId) ||
                deleted.Any(r => e.Id == r.AccountingCalendarId);

            // LoadAsync only brings rows into the change tracker. FindAsync returns an entity that
            // is already tracked without another query, so these loads feed the lookups passed to
            // MergeTransform.
            await context.Set<ResourceData>().Where(resourcefilter).LoadAsync();
            await context.Set<IndirectPoolData>().Where(poolfilter).LoadAsync();
            await context.Set<RateBandData>().Where(regionfilter).LoadAsync();
            await context.Set<AliasResourceFieldInfoData>().Where(fieldfilter).LoadAsync();
            await context.Set<AccountingCalendarData>().Where(calendarfilter).LoadAsync();

            // Loads the alias rows themselves, including those sharing a resource with a deleted
            // alias.
            await dbset.Where(rmadfilter).LoadAsync();
            await context.Set<IndirectPoolData>().Where(irmadfilter).LoadAsync();
            await context.Set<RateBandData>().Where(brmadfilter).LoadAsync();
            await context.Set<AliasResourceFieldInfoData>().Where(frmadfilter).LoadAsync();
            await context.Set<AccountingCalendarData>().Where(crmadfilter).LoadAsync();

            // Runs against the database before AddRange, so it returns only stored aliases with no
            // ResourceId, across all proposals, and never the new rows in na.
            var pe = dbset.Where(e => e.ResourceId == null).ToArray();

            // Staged removals and inserts take effect only at SafeSaveAsync.
            dbset.AddRange(na);
            Array.ForEach(pe, e => dbset.Remove(e));

            // Each MergeTransform call gets the aliases matching added ids, the other tracked
            // aliases, an equality test on one key, that key, a FindAsync lookup and a setter
            // named after its navigation. Resource, Pool, Region and Calendar each go through this
            // pattern.
            MergeTransform(ra, dbset.Except(ra), (e, l) => e.ResourceId == l.ResourceId, (e, l) => e.ResourceId,
                source => context.Set<ResourceData>().FindAsync(source),
                source => (e => e.Resource = source as ResourceData, "Resource")
            );

            // An alias without a pool, rate band or calendar id passes a null key, which finds none.
            MergeTransform(ra, dbset.Except(ra), (e, l) => e.IndirectPoolId == l.IndirectPoolId, (e) => e.IndirectPoolId,
                source => context.Set<IndirectPoolData>().FindAsync(source),
                source => (e => e.Pool = source as IndirectPoolData, "Pool")
            );

            MergeTransform(ra, dbset.Except(ra), (e, l) => e.RateBandId == l.RateBandId, (e) => e.RateBandId,
                source => context.Set<RateBandData>().FindAsync(source),
                source => (e => e.Region = source as RateBandData, "Region")
            );

            MergeTransform(ra, dbset.Except(ra), (e, l) => e.AccountingCalendarId == l.AccountingCalendarId, (e) => e.AccountingCalendarId,
                source => context.Set<AccountingCalendarData>().FindAsync(source),
                source => (e => e.Calendar = source as AccountingCalendarData, "Calendar")
            );

            // Field info is merged per alias. Each added or modified alias is paired with its
            // ResourceId, children are matched on ResourceFieldValueId, and each child's field
            // value is resolved through FindAsync on AssumptionFieldValueData.
            MergeCollectionNested(
                added.Select(e => new { Entity = e, Parent = e.ResourceId }).Concat(modified.Select(e => new { Entity = e, Parent = e.ResourceId })),
                ra.Concat(dbset),
                e => e.FieldInfo,
                e => ToData(context, e),
                (e, l) => e.ResourceFieldValueId == l.ResourceFieldValueId,
                (e, l) => e.ResourceFieldValueId == l.ResourceFieldValueId,
                f => f.FieldValueId,
                f => context.Set<AssumptionFieldValueData>().FindAsync(f),
                value => (f => f.ResourceFieldValue = value, "ResourceFieldValue")
            );

            // Matches stored aliases by the Id of a deleted alias.
            var removed = dbset.Where(d => deleted.Any(r => r.Id == d.Id));

            // An alias whose Id is both in deleted and in added is excluded by Except(ra), so it
            // is kept.
            dbset.RemoveRange(removed.Except(ra));

            // Only one task is awaited, so this waits for the single SafeSaveAsync.
            await Task.WhenAll(
                SafeSaveAsync()
            );
        }

        /// <summary>
        /// Yields ids in groups: every ResourceId, then non-null pool, band and calendar ids
        /// interleaved with every field value id, keeping duplicates. For two aliases, one with a
        /// pool and one field value each, it yields 2 resource ids, 1 pool id and 2 field value
        /// ids.
        /// </summary>
        public override IEnumerable<Guid> Ids(IEnumerable<ResourceAlias> entity)
        {
            // ResourceId is read without a null check, unlike the pool, band and calendar ids
            // below.
            var ids = entity.Select(e => e.ResourceId.Value);
            var indirects = entity.Select(e => e.IndirectPoolId?.Value).Where(e => e != null).Select(e => e.Value);
            var bands = entity.Select(e => e.RateBandId?.Value).Where(e => e != null).Select(e => e.Value);
            var fields = entity.Select(e => e.FieldInfo).SelectMany(e => e).Select(e => e.FieldValueId.Value);
            var calendars = entity.Select(e => e.AccountingCalendarId?.Value).Where(e => e != null).Select(e => e.Value);

            return ids.Concat(indirects).Concat(bands).Concat(fields).Concat(calendars);
        }

        public Guid Id(ResourceAlias entity)
        {
            return entity.Id;
        }

        /// <summary>
        /// A null snapshot gives null rather than throwing.
        /// </summary>
        public Guid? Id(ResourceAliasSnapshot snapshot)
        {
            return snapshot?.Id;
        }
    }
}
