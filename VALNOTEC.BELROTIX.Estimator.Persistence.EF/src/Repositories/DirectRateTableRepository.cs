/*
 * Maps a proposal's direct rate table, with its indirect rate table and optional rate band table,
 * between domain snapshots and Entity Framework data rows. Reads load the row graph by proposal.
 * When nothing is saved yet, they fall back to entries added to the change tracker. They then
 * build a snapshot for DirectRateTable.Factory. Create, Update and Delete only stage changes on
 * the shared Context; nothing here calls SaveChanges, so the caller must save afterwards. Update
 * reconciles each child collection by key, and the GetUnused methods report which conflicted
 * reference ids no element of the proposal's table still uses, counting both saved rows and
 * pending tracked changes.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Every method works through the one Context held by BaseContextProvider. Changes staged by
    /// one call are therefore visible to later change-tracker lookups on the same instance until
    /// the caller saves.
    /// </summary>
    public class DirectRateTableRepository : BaseContextProvider, VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.IDirectRateTableRepository, VALNOTEC.BELROTIX.Estimator.SharedKernel.IRepository
    {
        /// <summary>
        /// The context is handed to the base class, and the members below reach it only through
        /// Context.
        /// </summary>
        public DirectRateTableRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #region IDirectRateTableRepository

        /// <summary>
        /// Returns null when the proposal has no direct rate table, either saved or added to the
        /// change tracker. Otherwise it loads the full element graph plus the linked indirect and
        /// rate band tables and rebuilds the aggregate through the factory.
        /// </summary>
        public virtual async Task<DirectRateTable> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }
            // EntityId is passed where a Guid is expected, so it converts implicitly. A null
            // result means no match in the database or among added entries.
            var entityData = await this.GetDirectRateTableByProposal(proposalId);
            return entityData == null
                       ? null
                       : DirectRateTable.Factory.CreateFrom(this.CreateDirectRateTableDataSnapshot(entityData));
        }

        /// <summary>
        /// Same contract as FindByProposalAsync, but reads the lighter master-data graph: elements
        /// with only their Resource, and the master-data variants of the indirect and rate band
        /// lookups.
        /// </summary>
        public virtual async Task<DirectRateTable> FindMasterDataByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }
            var entityData = await this.GetDirectRateTableMasterDataByProposal(proposalId);
            return entityData == null
                       ? null
                       : DirectRateTable.Factory.CreateFrom(this.CreateDirectRateTableMasterDataSnapshot(entityData));
        }

        /// <summary>
        /// Stages a new aggregate in order: the table row, each element with its default resource
        /// fields, the indirect rate table, which is required, and the rate band table, which is
        /// skipped when null. No row is written until the caller saves the context.
        /// </summary>
        public virtual void Create(DirectRateTable data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            var directRateTableSnapshot = data.GetSnapshot();
            this.Context.DirectRateTableSet.Add(DataHelper.GetData(directRateTableSnapshot));
            var elementDataList = new List<DirectRateTableElementData>();
            foreach (var element in directRateTableSnapshot.Elements)
            {
                // Every element gets the aggregate's Id as its DirectRateTableId, which links the
                // element rows to the table row added above.
                var elementData = DataHelper.GetData(element, data.Id.Value);
                // Default resource fields are built from the element's own ResourceId and
                // DirectRateTableId, so their keys match the parent element.
                elementData.DefaultResourceFields = DataHelper.GetData(
                    element, elementData.ResourceId, elementData.DirectRateTableId);
                elementDataList.Add(elementData);
            }
            this.Context.DirectRateTableElementSet.AddRange(elementDataList);
            // Throws ArgumentNullException when the snapshot has no indirect rate table, after the
            // table and its elements have already been staged.
            this.CreateIndirectRateTable(directRateTableSnapshot.IndirectRateTable);
            // A null rate band table is allowed and adds nothing.
            this.CreateRateBandTable(directRateTableSnapshot.RateBandTable);
        }


        /// <summary>
        /// Reconciles the stored aggregate with the domain object level by level: each level is
        /// matched by key, and rows are added, updated or removed as needed. All changes are staged
        /// on Context for the caller to save.
        /// </summary>
        public virtual void Update(DirectRateTable data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            // Loads the tracked table with its full element graph, blocking on the async query.
            // The following steps modify this tracked instance.
            var dto = this.GetDirectRateTable(data.Id.Value).Result;
            // Rejects a table whose stored proposal differs from the one the aggregate names, so
            // Update cannot move a table to another proposal.
            if (dto.ProposalId != data.Proposal.Value)
            {
                throw new ArgumentException(@"Invalid argument", @"Proposal");
            }
            var directRateTableSnapshot = data.GetSnapshot();
            // Passed by ref because the helper can replace dto with a new row. Here dto is already
            // loaded, so it is either marked updated or left as is.
            this.Update(ref dto, directRateTableSnapshot);
            // Elements are matched by ResourceId within this table only.
            this.UpdateElements(dto.Id, directRateTableSnapshot.Elements);
            // The indirect rate table is found by proposal, while its elements on the next line
            // use the IndirectRateTableId stored on the direct table row. IndirectRateTable must
            // be non-null here, because its Elements property is read directly.
            this.UpdateIndirectRateTable(dto.ProposalId, directRateTableSnapshot.IndirectRateTable);
            this.UpdateIndirectRateTableElements(dto.IndirectRateTableId, directRateTableSnapshot.IndirectRateTable.Elements);
            this.UpdateRateBandTable(dto.ProposalId, directRateTableSnapshot.RateBandTable);
            // The rate band table is optional. With no stored RateBandTableId, the element step
            // starts from an empty set. A null snapshot table yields a null element list, which
            // that step treats as empty.
            this.UpdateRateBandTableElements(dto.RateBandTableId.HasValue ? (EntityId)dto.RateBandTableId.Value : null, directRateTableSnapshot.RateBandTable?.Elements);
        }


        /// <summary>
        /// Only the direct table row is marked for removal here. Whether its elements and
        /// sub-tables go with it depends on the model's delete configuration, not on this method.
        /// </summary>
        public virtual void Delete(DirectRateTable data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            // Single throws InvalidOperationException when no table row has this Id, so deleting
            // an unknown table fails rather than doing nothing.
            var directRateTableData = this.Context.DirectRateTableSet.Single(e => e.Id == data.Id.Value);
            // Same proposal guard as Update.
            if (directRateTableData.ProposalId != data.Proposal.Value)
            {
                throw new ArgumentException(@"Invalid argument", @"Proposal");
            }
            Context.DirectRateTableSet.Remove(directRateTableData);
        }

        #endregion



        #region Methods

        /// <summary>
        /// Returns the conflicted indirect pool ids that no element of the proposal's direct rate
        /// table still references. Example: conflicted ids are {A, B, C}; a tracked element uses A;
        /// stored rows (R1, B) and (R2, C) exist; and an element with ResourceId R2 is tracked as
        /// Deleted. The in-use ids are then A and B, and the result is {C}.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (conflictedIds == null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }
            // Looks up the table in the database without tracking first, then among entries added
            // but not yet saved, so the check also works right after Create.
            var drt = await Context.DirectRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == proposal.Value)
                      ?? Context.ChangeTracker.Entries<DirectRateTableData>()
                          .SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposal.Value)?.Entity;
            // With no table nothing can use the ids, so the input sequence itself is returned as
            // passed.
            if (drt == null)
            {
                return conflictedIds;
            }
            // Local holds the elements the context tracks, including unsaved additions that the
            // database query below cannot see. Every pool id found here counts as in use.
            var localIds = Context.DirectRateTableElementSet.Local
                .Where(e => e.DirectRateTableId == drt.Id
                            && conflictedIds.Any(x => x.Value == e.IndirectPoolId))
                .Select(e => e.IndirectPoolId)
                .Distinct()
                .ToList();

            // Pending element deletions: a stored row whose ResourceId matches one of these is
            // treated as already gone. The query is deferred, so it is evaluated again inside each
            // filter call below.
            var deletedEntries = Context
                .ChangeTracker.Entries<DirectRateTableElementData>()
                .Where(e => e.State == EntityState.Deleted);

            // Saved element rows of the table, read untracked so they reflect the database rather
            // than in-memory edits.
            var dtoIds = await Context.DirectRateTableElementSet.AsNoTracking()
                .Where(e => e.DirectRateTableId == drt.Id)
                .Select(e => new { e.ResourceId, e.IndirectPoolId })
                .ToArrayAsync();
            // A stored pool id counts as in use when it is conflicted, not already in localIds,
            // and its row's resource is not pending deletion.
            var unusedDtoIds = dtoIds.Where(e => conflictedIds.Any(x => x.Value == e.IndirectPoolId)
                && !localIds.Any(id => id == e.IndirectPoolId)
                && !deletedEntries.Any(d => d.Entity.ResourceId == e.ResourceId))
                .Distinct()
                .Select(e => e.IndirectPoolId);
            // result holds every conflicted id still in use, possibly with repeats; repeats do not
            // affect the Any checks below.
            var result = unusedDtoIds.Concat(localIds).ToList();
            var myConflictedIds = conflictedIds.ToList();
            // Nothing is in use, so every conflicted id is returned as a new list.
            if (result.Count == 0)
            {
                return myConflictedIds;
            }
            // Iterates the original sequence while removing from the copy, so the sequence being
            // enumerated is never changed. Each occurrence of an in-use id in the input triggers
            // one Remove, so repeated ids are all dropped.
            foreach (var indirectPool in conflictedIds)
            {
                if (result.Any(id => id == indirectPool.Value))
                {
                    myConflictedIds.Remove(indirectPool);
                }
            }
            return myConflictedIds;
        }

        /// <summary>
        /// Same algorithm as GetUnusedIndirectPoolIdsAsync, applied to each element's RateBandId. A
        /// conflicted rate band id is dropped if a tracked element uses it, or a stored row whose
        /// resource is not pending deletion uses it; the rest are returned.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (conflictedIds == null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }
            // Saved table first, then an Added entry in the change tracker.
            var drt = await Context.DirectRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == proposal.Value)
                      ?? Context.ChangeTracker.Entries<DirectRateTableData>()
                          .SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposal.Value)?.Entity;
            if (drt == null)
            {
                // No table for the proposal, so the input is returned unchanged.
                return conflictedIds;
            }
            // Rate band ids referenced by tracked elements of this table, including unsaved ones.
            var localIds = Context.DirectRateTableElementSet.Local
                .Where(e => e.DirectRateTableId == drt.Id
                            && conflictedIds.Any(x => x.Value == e.RateBandId))
                .Select(e => e.RateBandId)
                .Distinct()
                .ToList();

            // Deleted elements are matched to stored rows by ResourceId only.
            var deletedEntries = Context
                .ChangeTracker.Entries<DirectRateTableElementData>()
                .Where(e => e.State == EntityState.Deleted);

            var dtoIds = await Context.DirectRateTableElementSet.AsNoTracking()
                .Where(e => e.DirectRateTableId == drt.Id)
                .Select(e => new { e.ResourceId, e.RateBandId })
                .ToArrayAsync();
            // Stored rate band ids that are conflicted, not already counted locally, and not on a
            // resource pending deletion.
            var unusedDtoIds = dtoIds.Where(e => conflictedIds.Any(x => x.Value == e.RateBandId)
                && !localIds.Any(id => id == e.RateBandId)
                && !deletedEntries.Any(d => d.Entity.ResourceId == e.ResourceId))
                .Distinct()
                .Select(e => e.RateBandId);
            var result = unusedDtoIds.Concat(localIds).ToList();
            var myConflictedIds = conflictedIds.ToList();
            // No rate band id is in use, so every conflicted id is returned as a new list.
            if (result.Count == 0)
            {
                return myConflictedIds;
            }
            // Drops every conflicted rate band id found among the in-use ids.
            foreach (var rateBand in conflictedIds)
            {
                if (result.Any(id => id == rateBand.Value))
                {
                    myConflictedIds.Remove(rateBand);
                }
            }
            return myConflictedIds;
        }

        /// <summary>
        /// Same algorithm again, for each element's AccountingCalendarId: conflicted calendar ids
        /// still referenced by the table's tracked or stored elements are removed from the returned
        /// list.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (conflictedIds == null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }
            // Saved table first, then an Added entry in the change tracker.
            var drt = await Context.DirectRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == proposal.Value)
                      ?? Context.ChangeTracker.Entries<DirectRateTableData>()
                          .SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposal.Value)?.Entity;
            if (drt == null)
            {
                // No table for the proposal, so the input is returned unchanged.
                return conflictedIds;
            }
            // Calendar ids referenced by tracked elements of this table, including unsaved
            // additions.
            var localIds = Context.DirectRateTableElementSet.Local
                .Where(e => e.DirectRateTableId == drt.Id
                            && conflictedIds.Any(x => x.Value == e.AccountingCalendarId))
                .Select(e => e.AccountingCalendarId)
                .Distinct()
                .ToList();

            var deletedEntries = Context
                .ChangeTracker.Entries<DirectRateTableElementData>()
                .Where(e => e.State == EntityState.Deleted);

            var dtoIds = await Context.DirectRateTableElementSet.AsNoTracking()
                .Where(e => e.DirectRateTableId == drt.Id)
                .Select(e => new { e.ResourceId, e.AccountingCalendarId })
                .ToArrayAsync();
            // Stored calendar ids that are conflicted, not already counted locally, and not on a
            // resource pending deletion.
            var unusedDtoIds = dtoIds.Where(e => conflictedIds.Any(x => x.Value == e.AccountingCalendarId)
                && !localIds.Any(id => id == e.AccountingCalendarId)
                && !deletedEntries.Any(d => d.Entity.ResourceId == e.ResourceId))
                .Distinct()
                .Select(e => e.AccountingCalendarId);
            var result = unusedDtoIds.Concat(localIds).ToList();
            var myConflictedIds = conflictedIds.ToList();
            // No calendar is in use, so every conflicted id is returned as a new list.
            if (result.Count == 0)
            {
                return myConflictedIds;
            }
            foreach (var calendar in conflictedIds)
            {
                if (result.Any(id => id == calendar.Value))
                {
                    myConflictedIds.Remove(calendar);
                }
            }
            return myConflictedIds;
        }

        /// <summary>
        /// Same pattern for resource field values. Here the references come from the table's
        /// default resource field rows rather than its elements. Pending deletions are still taken
        /// from Deleted element entries and matched by ResourceId.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (conflictedIds == null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }
            var drt = await Context.DirectRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == proposal.Value)
                      ?? Context.ChangeTracker.Entries<DirectRateTableData>()
                          .SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposal.Value)?.Entity;
            if (drt == null)
            {
                // No table for the proposal, so the input is returned unchanged.
                return conflictedIds;
            }
            // Tracked default resource field rows of this table, linked to it through their own
            // DirectRateTableId.
            var localIds = Context.DefaultResourceFieldInfoSet.Local
                .Where(d => d.DirectRateTableId == drt.Id
                            && conflictedIds.Any(c => c.Value == d.ResourceFieldValueId))
                .Select(d => d.ResourceFieldValueId)
                .Distinct()
                .ToList();

            // Deleted default resource field rows are not consulted. A stored field row is ignored
            // only when an element with the same ResourceId is pending deletion.
            var deletedEntries = Context
                .ChangeTracker.Entries<DirectRateTableElementData>()
                .Where(e => e.State == EntityState.Deleted);

            var dtoIds = await Context.DefaultResourceFieldInfoSet.AsNoTracking()
                .Where(d => d.DirectRateTableId == drt.Id)
                .Select(d => new { d.ResourceId, d.ResourceFieldValueId })
                .ToArrayAsync();
            // Stored field value ids that are conflicted, not already counted locally, and not on
            // a resource pending deletion.
            var unusedDtoIds = dtoIds.Where(e => conflictedIds.Any(c => c.Value == e.ResourceFieldValueId)
                && !localIds.Any(id => id == e.ResourceFieldValueId)
                && !deletedEntries.Any(d => d.Entity.ResourceId == e.ResourceId))
                .Distinct()
                .Select(e => e.ResourceFieldValueId);
            var result = unusedDtoIds.Concat(localIds).ToList();
            var myConflictedIds = conflictedIds.ToList();
            if (result.Count == 0)
            {
                return myConflictedIds;
            }
            // Drops every conflicted field value id found among the in-use ids.
            foreach (var value in conflictedIds)
            {
                if (result.Any(id => id == value.Value))
                {
                    myConflictedIds.Remove(value);
                }
            }
            return myConflictedIds;
        }

        /// <summary>
        /// Builds the full snapshot in three steps: the table's own fields, then the linked
        /// indirect rate table, then the rate band table only when RateBandTableId has a value.
        /// Otherwise snapshot.RateBandTable stays as DataHelper left it.
        /// </summary>
        private DirectRateTableSnapshot CreateDirectRateTableDataSnapshot(DirectRateTableData data)
        {
            var snapshot = DataHelper.GetSnapshot(data);
            // The indirect rate table is always looked up, since IndirectRateTableId is passed as
            // a plain Guid.
            var indirectRateTableData = this.GetIndirectRateTable(data.IndirectRateTableId);
            snapshot.IndirectRateTable = DataHelper.GetSnapshot(indirectRateTableData);
            if (data.RateBandTableId.HasValue)
            {
                var rateBandTableData = this.GetRateBandTable(data.RateBandTableId.Value);
                snapshot.RateBandTable = DataHelper.GetSnapshot(rateBandTableData);
            }
            return snapshot;
        }

        /// <summary>
        /// Master-data counterpart of CreateDirectRateTableDataSnapshot, using the master-data
        /// lookups for both sub-tables.
        /// </summary>
        private DirectRateTableSnapshot CreateDirectRateTableMasterDataSnapshot(DirectRateTableData data)
        {
            var snapshot = DataHelper.GetSnapshot(data);
            var indirectRateTableData = this.GetIndirectRateTableMasterData(data.IndirectRateTableId);
            snapshot.IndirectRateTable = DataHelper.GetSnapshot(indirectRateTableData);
            if (data.RateBandTableId.HasValue)
            {
                var rateBandTableData = this.GetRateBandTableMasterData(data.RateBandTableId.Value);
                snapshot.RateBandTable = DataHelper.GetSnapshot(rateBandTableData);
            }
            return snapshot;
        }

        /// <summary>
        /// Loads one table by Id with every element navigation the update path compares against:
        /// resource, indirect pool, rate band, accounting calendar, and default resource fields
        /// with their values. Include(t =&gt; t.Elements) is repeated because each ThenInclude
        /// chain starts from its own Include. The results are tracked; null is returned when no row
        /// has this Id.
        /// </summary>
        private async Task<DirectRateTableData> GetDirectRateTable(Guid id)
        {
            return await Context.DirectRateTableSet
                .Include(t => t.Elements).ThenInclude(e => e.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.IndirectPool)
                .Include(t => t.Elements).ThenInclude(e => e.RateBand)
                .Include(t => t.Elements).ThenInclude(e => e.AccountingCalendar)
                .Include(t => t.Elements).ThenInclude(e => e.DefaultResourceFields)
                .ThenInclude(drf => drf.ResourceFieldValue)
                .SingleOrDefaultAsync(e => e.Id == id);
        }

        /// <summary>
        /// Same graph as GetDirectRateTable, located by proposal. FirstOrDefault takes one match
        /// even if several rows share the proposal.
        /// </summary>
        private async Task<DirectRateTableData> GetDirectRateTableByProposal(Guid proposalId)
        {
            var entityData = await Context.DirectRateTableSet
                .Include(t => t.Elements).ThenInclude(e => e.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.IndirectPool)
                .Include(t => t.Elements).ThenInclude(e => e.RateBand)
                .Include(t => t.Elements).ThenInclude(e => e.AccountingCalendar)
                .Include(t => t.Elements).ThenInclude(e => e.DefaultResourceFields)
                .ThenInclude(drf => drf.ResourceFieldValue)
                .FirstOrDefaultAsync(e => e.ProposalId == proposalId);

            // If entity not found, check Changetracker
            if (entityData == null)
            {
                // An aggregate created in this unit of work but not yet saved is found only
                // through the change tracker. Its navigations hold whatever was set in memory, not
                // data loaded from the database.
                entityData = Context.ChangeTracker.Entries<DirectRateTableData>()
                    .SingleOrDefault(e => e.State == EntityState.Added &&
                                          e.Entity.ProposalId == proposalId)?.Entity;
            }
            return entityData;
        }

        /// <summary>
        /// Loads only the elements and their Resource. SingleOrDefault throws
        /// InvalidOperationException if more than one table exists for the proposal.
        /// </summary>
        private async Task<DirectRateTableData> GetDirectRateTableMasterDataByProposal(Guid proposalId)
        {
            var entityData = await Context.DirectRateTableSet
                .Include(drt => drt.Elements).ThenInclude(e => e.Resource)
                .SingleOrDefaultAsync(e => e.ProposalId == proposalId);

            // If entity not found, check Changetracker
            if (entityData == null)
            {
                entityData = Context.ChangeTracker.Entries<DirectRateTableData>()
                    .SingleOrDefault(e => e.State == EntityState.Added &&
                                          e.Entity.ProposalId == proposalId)?.Entity;
            }
            return entityData;
        }

        /// <summary>
        /// Loads the indirect rate table with each element's pool and rates, falling back to an
        /// Added entry so a table staged by Create is found too. Returns null when neither source
        /// has it.
        /// </summary>
        private IndirectRateTableData GetIndirectRateTable(Guid id)
        {
            var entityData = Context.IndirectRateTableSet
                .Include(t => t.Elements).ThenInclude(e => e.IndirectPool)
                .Include(t => t.Elements).ThenInclude(e => e.Rates)
                .SingleOrDefault(e => e.Id == id);

            // If entity not found, check Changetracker
            if (entityData == null)
            {
                entityData = Context.ChangeTracker.Entries<IndirectRateTableData>()
                    .SingleOrDefault(e => e.State == EntityState.Added &&
                                          e.Entity.Id == id)?.Entity;
            }
            return entityData;
        }

        /// <summary>
        /// Same query and fallback as GetIndirectRateTable, used by the master-data snapshot.
        /// </summary>
        private IndirectRateTableData GetIndirectRateTableMasterData(Guid id)
        {
            var entityData = Context.IndirectRateTableSet
                .Include(irt => irt.Elements).ThenInclude(e => e.IndirectPool)
                .Include(irt => irt.Elements).ThenInclude(e => e.Rates)
                .SingleOrDefault(e => e.Id == id);

            // If entity not found, check Changetracker
            if (entityData == null)
            {
                entityData = Context.ChangeTracker.Entries<IndirectRateTableData>()
                    .SingleOrDefault(e => e.State == EntityState.Added &&
                                          e.Entity.Id == id)?.Entity;
            }
            return entityData;
        }

        /// <summary>
        /// Loads a rate band table with each element's rate band, using the same Added-entry
        /// fallback.
        /// </summary>
        private RateBandTableData GetRateBandTable(Guid id)
        {
            var entityData = Context.RateBandTableSet
                .Include(t => t.Elements).ThenInclude(e => e.RateBand)
                .SingleOrDefault(e => e.Id == id);

            // If entity not found, check Changetracker
            if (entityData == null)
            {
                entityData = Context.ChangeTracker.Entries<RateBandTableData>()
                    .SingleOrDefault(e => e.State == EntityState.Added &&
                                          e.Entity.Id == id)?.Entity;
            }
            return entityData;
        }

        /// <summary>
        /// Same query and fallback as GetRateBandTable, used by the master-data path.
        /// </summary>
        private RateBandTableData GetRateBandTableMasterData(Guid id)
        {
            var entityData = Context.RateBandTableSet
                .Include(rbt => rbt.Elements).ThenInclude(e => e.RateBand)
                .SingleOrDefault(e => e.Id == id);

            // If entity not found, check Changetracker
            if (entityData == null)
            {
                entityData = Context.ChangeTracker.Entries<RateBandTableData>()
                    .SingleOrDefault(e => e.State == EntityState.Added &&
                                          e.Entity.Id == id)?.Entity;
            }
            return entityData;
        }

        /// <summary>
        /// Stages an indirect rate table with its elements. Each element's rates are built from its
        /// RatesInfo with the element's pool and table ids, so the rate rows carry the same keys as
        /// their element.
        /// </summary>
        private void CreateIndirectRateTable(IndirectRateTableSnapshot snapshot)
        {
            if (snapshot == null)
            {
                throw new ArgumentNullException(nameof(snapshot));
            }
            var indirectRateTableData = DataHelper.GetData(snapshot);
            this.Context.IndirectRateTableSet.Add(indirectRateTableData);
            var elementDataList = new List<IndirectRateTableElementData>();
            foreach (var element in snapshot.Elements)
            {
                // Elements take the Id of the data row built above, which links them to that row.
                var elementData = DataHelper.GetData(element, indirectRateTableData.Id);
                elementData.Rates = DataHelper.GetData(element.RatesInfo, elementData.IndirectPoolId, elementData.IndirectRateTableId);
                elementDataList.Add(elementData);
            }
            this.Context.IndirectRateTableElementSet.AddRange(elementDataList);
        }

        /// <summary>
        /// Stages a rate band table and its elements. A null snapshot means the proposal has no
        /// rate band table, and nothing is added.
        /// </summary>
        private void CreateRateBandTable(RateBandTableSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }
            var rateBandTableData = DataHelper.GetData(snapshot);
            this.Context.RateBandTableSet.Add(rateBandTableData);
            var elementDataList = new List<RateBandTableElementData>();
            foreach (var element in snapshot.Elements)
            {
                var elementData = DataHelper.GetData(element, rateBandTableData.Id);
                elementDataList.Add(elementData);
            }
            this.Context.RateBandTableElementSet.AddRange(elementDataList);
        }

        /// <summary>
        /// Handles three cases. A null snapshot flags an existing, not yet conflicted row as
        /// Conflicted and stamps LastSync in UTC. An existing row is marked updated only when
        /// DataHelper.Map returns true. A missing row is built from the snapshot, added, and handed
        /// back through ref.
        /// </summary>
        private void Update(ref DirectRateTableData dto, DirectRateTableSnapshot snapshot)
        {
            if (snapshot == null)
            {
                // Because of the Conflicted check, LastSync keeps the time the row was first
                // flagged; repeated calls change nothing.
                if (dto != null && !dto.Conflicted)
                {
                    dto.Conflicted = true;
                    dto.LastSync = DateTime.UtcNow;
                    this.Context.DirectRateTableSet.Update(dto);
                }
            }
            else if (dto != null)
            {
                if (DataHelper.Map(dto, snapshot))
                {
                    this.Context.DirectRateTableSet.Update(dto);
                }
            }
            else
            {
                dto = DataHelper.GetData(snapshot);
                this.Context.DirectRateTableSet.Add(dto);
            }
        }

        /// <summary>
        /// Reconciles the elements of one table, keyed by ResourceId. Example: stored R1 and R2
        /// with new R2 and R3 give R2 mapped (and updated if Map returns true), R3 added, and R1
        /// removed as the only key left in the dictionary.
        /// </summary>
        private void UpdateElements(EntityId tableId, IList<DirectRateTableSnapshot.DirectRateElementSnapshot> newElements)
        {
            // Default resource fields are included so UpdateDefaultResourceFields can diff them.
            // ToDictionary throws ArgumentException if the table holds two elements with the same
            // ResourceId.
            var currentElements = this.Context.DirectRateTableElementSet
                .Include(t => t.DefaultResourceFields)
                .Where(r => r.DirectRateTableId == tableId.Value)
                .ToDictionary(r => r.ResourceId);
            var elementsToAdd = new List<DirectRateTableElementData>();
            var elementsToUpdate = new List<DirectRateTableElementData>();
            // Field changes for all elements are gathered here and staged as one batch per kind
            // after the loop.
            var defaultResourceFieldResults = new UpdateDetailResult<DefaultResourceFieldInfoData>();
            foreach (var element in newElements)
            {
                if (currentElements.TryGetValue(element.Resource.Id.Value, out var dto))
                {
                    if (DataHelper.Map(dto, element, dto.DirectRateTableId))
                    {
                        elementsToUpdate.Add(dto);
                    }
                    this.UpdateDefaultResourceFields(dto, element.ResourceFields, defaultResourceFieldResults);
                    // Removing the matched key is what leaves only stale elements in the
                    // dictionary. A resource listed twice in newElements misses on its second
                    // occurrence and is staged as a new element.
                    currentElements.Remove(element.Resource.Id.Value);
                }
                else
                {
                    // New elements get the table's id, and their default fields are built with the
                    // same keys.
                    dto = DataHelper.GetData(element, tableId.Value);
                    dto.DefaultResourceFields = DataHelper.GetData(element, element.Resource.Id.Value, dto.DirectRateTableId);
                    elementsToAdd.Add(dto);
                }
            }
            if (elementsToAdd.Count > 0)
            {
                this.Context.DirectRateTableElementSet.AddRange(elementsToAdd);
            }
            if (elementsToUpdate.Count > 0)
            {
                this.Context.DirectRateTableElementSet.UpdateRange(elementsToUpdate);
            }
            if (defaultResourceFieldResults.AddedDtos.Count > 0)
            {
                this.Context.DefaultResourceFieldInfoSet.AddRange(defaultResourceFieldResults.AddedDtos);
            }
            if (defaultResourceFieldResults.UpdatedDtos.Count > 0)
            {
                this.Context.DefaultResourceFieldInfoSet.UpdateRange(defaultResourceFieldResults.UpdatedDtos);
            }
            if (defaultResourceFieldResults.RemovedDtos.Count > 0)
            {
                this.Context.DefaultResourceFieldInfoSet.RemoveRange(defaultResourceFieldResults.RemovedDtos);
            }
            // Whatever was not matched is no longer part of the aggregate and is staged for
            // removal.
            if (currentElements.Count > 0)
            {
                this.Context.DirectRateTableElementSet.RemoveRange(currentElements.Values);
            }
        }

        /// <summary>
        /// Diffs one element's default fields against the snapshot, matching ResourceFieldId to
        /// each snapshot's Definition, and only records the outcome in results; the caller stages
        /// the changes. Stored fields absent from the snapshot are recorded as removed.
        /// </summary>
        private void UpdateDefaultResourceFields(DirectRateTableElementData container,
            IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> snapshots, UpdateDetailResult<DefaultResourceFieldInfoData> results)
        {
            // Relies on DefaultResourceFields being loaded, as UpdateElements does through
            // Include. Duplicate ResourceFieldIds make ToDictionary throw.
            var currentResourceFields = container.DefaultResourceFields
                .ToDictionary(v => v.ResourceFieldId);
            foreach (var snapshot in snapshots)
            {
                if (currentResourceFields.TryGetValue(snapshot.Definition, out var currentResourceField))
                {
                    // Recorded as updated only when Map returns true; either way the key is taken
                    // out so it is not removed later.
                    if (DataHelper.Map(currentResourceField, snapshot, container.ResourceId, container.DirectRateTableId))
                    {
                        results.UpdatedDtos.Add(currentResourceField);
                    }
                    currentResourceFields.Remove(snapshot.Definition);
                }
                else
                {
                    results.AddedDtos.Add(DataHelper.GetData(snapshot, container.ResourceId, container.DirectRateTableId));
                }
            }
            foreach (var value in currentResourceFields)
            {
                results.RemovedDtos.Add(value.Value);
            }
        }

        /// <summary>
        /// Finds the proposal's indirect rate table among tracked entries, including unsaved
        /// additions, and in the database. A null snapshot removes it; otherwise it is updated or
        /// created.
        /// </summary>
        private void UpdateIndirectRateTable(EntityId proposalId, IndirectRateTableSnapshot snapshot)
        {
            // Local.Where makes this LINQ to Objects, so the database query runs when Union
            // enumerates it. The comparer's Equals treats rows with the same Id and ProposalId as
            // equal, and SingleOrDefault throws if more than one row remains.
            var dto = this.Context.IndirectRateTableSet.Local
                .Where(t => t.ProposalId == proposalId.Value)
                .Union(this.Context.IndirectRateTableSet.Where(t => t.ProposalId == proposalId.Value), new IndirectRateTableDataComparer())
                .SingleOrDefault();
            if (snapshot == null)
            {
                if (dto != null)
                {
                    this.Context.IndirectRateTableSet.Remove(dto);
                }
                return;
            }
            if (dto != null)
            {
                if (DataHelper.Map(dto, snapshot))
                {
                    this.Context.IndirectRateTableSet.Update(dto);
                }
            }
            else
            {
                dto = DataHelper.GetData(snapshot);
                this.Context.IndirectRateTableSet.Add(dto);
            }
        }

        /// <summary>
        /// Reconciles indirect rate table elements keyed by IndirectPoolId, using the same add,
        /// update and remove pattern as UpdateElements. Each matched element's rates are diffed by
        /// UpdateIndirectPoolRates.
        /// </summary>
        private void UpdateIndirectRateTableElements(EntityId tableId, IList<IndirectRateTableSnapshot.IndirectRateTableElementSnapshot> newElements)
        {
            // Rates are included so the diff can find existing rate rows. Duplicate
            // IndirectPoolIds make ToDictionary throw.
            var currentElements = this.Context.IndirectRateTableElementSet
                .Include(t => t.Rates)
                .Where(r => r.IndirectRateTableId == tableId.Value)
                .ToDictionary(r => r.IndirectPoolId);
            var elementsToAdd = new List<IndirectRateTableElementData>();
            var elementsToUpdate = new List<IndirectRateTableElementData>();
            var ratesInfoResults = new UpdateDetailResult<IndirectRateInfoData>();
            foreach (var element in newElements)
            {
                if (currentElements.TryGetValue(element.IndirectPool.Id.Value, out var dto))
                {
                    if (DataHelper.Map(dto, element, dto.IndirectRateTableId))
                    {
                        elementsToUpdate.Add(dto);
                    }
                    this.UpdateIndirectPoolRates(dto, element.RatesInfo, ratesInfoResults);
                    currentElements.Remove(element.IndirectPool.Id.Value);
                }
                else
                {
                    dto = DataHelper.GetData(element, tableId.Value);
                    // New elements bring their rates, keyed with the element's pool and table ids.
                    dto.Rates = DataHelper.GetData(element.RatesInfo, dto.IndirectPoolId, dto.IndirectRateTableId);
                    elementsToAdd.Add(dto);
                }
            }
            if (elementsToAdd.Count > 0)
            {
                this.Context.IndirectRateTableElementSet.AddRange(elementsToAdd);
            }
            if (elementsToUpdate.Count > 0)
            {
                this.Context.IndirectRateTableElementSet.UpdateRange(elementsToUpdate);
            }
            if (ratesInfoResults.AddedDtos.Count > 0)
            {
                this.Context.IndirectRateInfoSet.AddRange(ratesInfoResults.AddedDtos);
            }
            if (ratesInfoResults.UpdatedDtos.Count > 0)
            {
                this.Context.IndirectRateInfoSet.UpdateRange(ratesInfoResults.UpdatedDtos);
            }
            if (ratesInfoResults.RemovedDtos.Count > 0)
            {
                this.Context.IndirectRateInfoSet.RemoveRange(ratesInfoResults.RemovedDtos);
            }
            // Elements whose pool no longer appears in the snapshot are staged for removal.
            if (currentElements.Count > 0)
            {
                this.Context.IndirectRateTableElementSet.RemoveRange(currentElements.Values);
            }
        }

        /// <summary>
        /// Handles each rates snapshot by its IndirectElement. A null or empty Rates list records
        /// the matching stored rate row as removed, if there is one. Otherwise the first stored row
        /// with that IndirectElement goes to DataHelper.Map: it is recorded as updated when Map
        /// returns true, and a new row is recorded as added when Map returns false. Stored rows
        /// that no snapshot names are left untouched.
        /// </summary>
        private void UpdateIndirectPoolRates(IndirectRateTableElementData container,
            IList<IndirectRateInfoSnapshot> snapshots, UpdateDetailResult<IndirectRateInfoData> results)
        {
            foreach (var snapshot in snapshots)
            {
                if (snapshot.Rates == null || snapshot.Rates.Count == 0)
                {
                    // If the container has no rates at all, there is nothing to remove, and the
                    // next snapshot in the list is processed.
                    if (container.Rates == null || container.Rates.Count == 0)
                    {
                        continue;
                    }
                    // Only the first stored row with this IndirectElement is recorded for removal.
                    var dto = container.Rates.FirstOrDefault(i => i.IndirectElement == snapshot.IndirectElement);
                    if (dto != null)
                    {
                        results.RemovedDtos.Add(dto);
                    }
                }
                else
                {
                    var dto = container.Rates.FirstOrDefault(i => i.IndirectElement == snapshot.IndirectElement);
                    if (DataHelper.Map(dto, snapshot.Rates.ToArray(), container.IndirectPoolId, container.IndirectRateTableId, snapshot.IndirectElement))
                    {
                        results.UpdatedDtos.Add(dto);
                    }
                    else
                    {
                        results.AddedDtos.Add(DataHelper.GetData(snapshot, container.IndirectPoolId, container.IndirectRateTableId));
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup and add, update or remove logic as UpdateIndirectRateTable, applied to the
        /// proposal's rate band table.
        /// </summary>
        private void UpdateRateBandTable(EntityId proposalId, RateBandTableSnapshot snapshot)
        {
            var dto = this.Context.RateBandTableSet.Local
                .Where(t => t.ProposalId == proposalId.Value)
                .Union(this.Context.RateBandTableSet.Where(t => t.ProposalId == proposalId.Value), new RateBandTableDataComparer())
                .SingleOrDefault();
            if (snapshot == null)
            {
                if (dto != null)
                {
                    this.Context.RateBandTableSet.Remove(dto);
                }
                return;
            }
            if (dto != null)
            {
                if (DataHelper.Map(dto, snapshot))
                {
                    this.Context.RateBandTableSet.Update(dto);
                }
            }
            else
            {
                dto = DataHelper.GetData(snapshot);
                this.Context.RateBandTableSet.Add(dto);
            }
        }

        /// <summary>
        /// Reconciles rate band elements keyed by RateBandId. With no table id the stored set
        /// starts empty, and a null element list counts as empty, so with neither nothing is
        /// staged.
        /// </summary>
        private void UpdateRateBandTableElements(EntityId tableId, IList<RateBandTableSnapshot.RateBandTableElementSnapshot> newElements)
        {
            var currentElements = tableId != null ? this.Context.RateBandTableElementSet
                .Where(r => r.RateBandTableId == tableId.Value)
                .ToDictionary(r => r.RateBandId) : new Dictionary<Guid, RateBandTableElementData>();
            var elementsToAdd = new List<RateBandTableElementData>();
            var elementsToUpdate = new List<RateBandTableElementData>();
            newElements = newElements ?? new List<RateBandTableSnapshot.RateBandTableElementSnapshot>();
            foreach (var element in newElements)
            {
                if (currentElements.TryGetValue(element.RateBand.Id.Value, out var dto))
                {
                    if (DataHelper.Map(dto, element, dto.RateBandTableId))
                    {
                        elementsToUpdate.Add(dto);
                    }
                    // Taking the matched key out leaves only stale rate band elements for the
                    // removal step below.
                    currentElements.Remove(element.RateBand.Id.Value);
                }
                else
                {
                    dto = DataHelper.GetData(element, tableId.Value);
                    elementsToAdd.Add(dto);
                }
            }
            if (elementsToAdd.Count > 0)
            {
                this.Context.RateBandTableElementSet.AddRange(elementsToAdd);
            }
            if (elementsToUpdate.Count > 0)
            {
                this.Context.RateBandTableElementSet.UpdateRange(elementsToUpdate);
            }
            if (currentElements.Count > 0)
            {
                // Rate bands no longer listed in the snapshot are staged for removal.
                this.Context.RateBandTableElementSet.RemoveRange(currentElements.Values);
            }
        }

        #endregion


        #region other classes



        /// <summary>
        /// Equality used by the Union in UpdateIndirectRateTable: two rows are equal when they are
        /// the same instance or share both Id and ProposalId. Null equals only null.
        /// </summary>
        private class IndirectRateTableDataComparer : IEqualityComparer<IndirectRateTableData>
        {
            public bool Equals(IndirectRateTableData x, IndirectRateTableData y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;
                return x.Id == y.Id && x.ProposalId == y.ProposalId;
            }

            public int GetHashCode(IndirectRateTableData obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Same equality rule for rate band tables, used by the Union in UpdateRateBandTable.
        /// </summary>
        private class RateBandTableDataComparer : IEqualityComparer<RateBandTableData>
        {
            public bool Equals(RateBandTableData x, RateBandTableData y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;
                return x.Id == y.Id && x.ProposalId == y.ProposalId;
            }

            public int GetHashCode(RateBandTableData obj)
            {
                return obj.GetHashCode();
            }
        }

        #endregion
    }
}
