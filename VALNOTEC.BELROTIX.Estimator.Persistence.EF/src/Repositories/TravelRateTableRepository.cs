/*
 * Stores and loads travel rate tables with Entity Framework Core, converting between data entities
 * and the domain TravelRateTable through snapshots built by DataHelper and
 * TravelRateTable.Factory. Reads by proposal eagerly load the table's element graph and, when no
 * saved row exists, fall back to a table tracked as Added in the same context, so unsaved tables
 * are still found. Create, Update and Delete only stage changes on the shared context and never
 * call SaveChanges. Update loads the tracked graph, checks its proposal, maps the table row, then
 * compares elements, default resource fields, expenses and expense resource fields by key and
 * stages adds, updates and removals in batches. The two GetUnused methods take a list of
 * conflicted ids and drop every id that the proposal's table still references, checking both
 * tracked entities and database rows.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using SharedKernel.ValueObjects;
    using Domain.ProposalManagement.Model;
    using DataModel;
    using Data.Proposal;

    #endregion
    /// <summary>
    /// Gets its Context from BaseContextProvider, so every query and staged change in this class
    /// goes through that one context instance and its change tracker.
    /// </summary>
    public class TravelRateTableRepository : BaseContextProvider, ITravelRateTableRepository
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TravelRateTableRepository" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public TravelRateTableRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #endregion

        #region ITravelRateTableRepository Members

        /// <summary>
        /// Loads the full element graph, including destinations, resources, default resource fields
        /// and expenses, for the proposal's table. It returns null when neither a saved nor an
        /// Added table exists. Otherwise it builds a snapshot and passes it to the domain factory.
        /// </summary>
        public virtual async Task<TravelRateTable> FindByProposalAsync(EntityId proposalId)
        {
            // The null check runs before the cast to Guid below, so a missing id fails here with
            // ArgumentNullException.
            if (proposalId == null)
                throw new ArgumentNullException("proposalId");

            var trt = await this.GetTravelRateTableByProposal((Guid)proposalId);
            if (trt == null)
                return null;
            return TravelRateTable.Factory.CreateFrom(this.CreateTravelRateTableDataSnapshot(trt));
        }

        /// <summary>
        /// Follows the same path as FindByProposalAsync but loads a lighter graph: elements with
        /// resource, destination and expenses, without default resource fields or expense
        /// resources. The snapshot and the domain object are built only from that data.
        /// </summary>
        public virtual async Task<TravelRateTable> FindMasterDataByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
                throw new ArgumentNullException("proposalId");

            var trt = await this.GetTravelRateTableMasterDataByProposal((Guid)proposalId);
            if (trt == null)
                return null;
            return TravelRateTable.Factory.CreateFrom(this.CreateTravelRateTableDataSnapshot(trt));
        }

        /// <summary>
        /// Stages a new table and its elements as Added; nothing is written until the context is
        /// saved.
        /// </summary>
        public virtual void Create(TravelRateTable data)
        {
            if (data == null)
                throw new System.ArgumentNullException("data");

            // The snapshot is taken once and is the source for both the table row and its
            // destination elements.
            var snapshot = data.GetSnapshot();
            var dataTrt = DataHelper.GetData(snapshot);
            Context.TravelRateTableSet.Add(dataTrt);

            //Create child elements and their collections in bulk this time
            List<TravelRateTableElementData> transactionalElementEntities = new List<TravelRateTableElementData>();
            foreach (var element in snapshot.Destinations)
            {
                // Each element is keyed to the table through data.Id.Value, and its children reuse
                // the element's DestinationId and TravelRateTableId, so the whole subtree carries
                // the same key values.
                var resourceTrt = DataHelper.GetData(element, data.Id.Value);
                resourceTrt.DefaultResourceFields = DataHelper.GetData(element, resourceTrt.DestinationId, resourceTrt.TravelRateTableId);
                resourceTrt.Expenses = DataHelper.GetElementExpensesData(element, resourceTrt.DestinationId, resourceTrt.TravelRateTableId);
                transactionalElementEntities.Add(resourceTrt);
            }
            // The elements are added in one call after the table. Entities attached to them
            // through navigation properties, such as fields and expenses, are tracked as Added
            // along with them.
            Context.TravelRateTableElementSet.AddRange(transactionalElementEntities);
        }

        /// <summary>
        /// Blocks on the tracked graph load through Result. It then maps the table row before the
        /// elements, because UpdateElements keys its work on the loaded row's Id.
        /// </summary>
        public virtual void Update(TravelRateTable data)
        {
            if (data == null)
                throw new System.ArgumentNullException("data");

            //Get to be updated and compare
            var travelRateTableDto = this.GetTravelRateTable(data.Id.Value).Result;
            // A table whose stored ProposalId differs from the domain object's proposal is
            // rejected with an ArgumentException, so Update cannot move a table to another
            // proposal.
            if (travelRateTableDto.ProposalId != data.Proposal.Value)
                throw new ArgumentException("Invalid argument", "Proposal");

            var snapshot = data.GetSnapshot();
            // The dto is passed by ref because the private Update replaces it with a new entity
            // when it is null. In that case the Id passed on to UpdateElements comes from the new
            // entity.
            this.Update(ref travelRateTableDto, snapshot);
            this.UpdateElements((EntityId)travelRateTableDto.Id, snapshot.Destinations);
        }

        /// <summary>
        /// Single throws InvalidOperationException when no row has the id. The proposal check then
        /// guards the removal the same way it does in Update.
        /// </summary>
        public virtual void Delete(TravelRateTable data)
        {
            if (data == null)
                throw new System.ArgumentNullException("data");

            var travelRateTableDto = Context.TravelRateTableSet.Single(e => e.Id == data.Id.Value);
            if (travelRateTableDto.ProposalId != data.Proposal.Value)
                throw new ArgumentException("Invalid argument", "Proposal");

            // Only the table entity is staged for removal here.
            Context.TravelRateTableSet.Remove(travelRateTableDto);
        }

        /// <summary>
        /// Returns the conflicted ids that the proposal's table does not use. Example: with
        /// conflicted {A, B, C}, an element using A and an expense using C, the result is {B}. When
        /// the proposal has no table, the input is returned unchanged.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null)
                throw new System.ArgumentNullException("proposal");
            if (conflictedIds == null)
                throw new System.ArgumentNullException("conflictedIds");

            // The database lookup is untracked. If it finds nothing, the lookup falls back to a
            // table entry in Added state for the same proposal. SingleOrDefault throws if more
            // than one matches.
            var trt = await Context.TravelRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == proposal.Value);
            // See if this is one we are adding here
            if (trt == null)
                trt = Context.ChangeTracker.Entries<TravelRateTableData>().SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposal.Value)?.Entity;
            // With no table at all, every conflicted id counts as unused and the original sequence
            // is returned as is.
            if (trt == null)
                return conflictedIds;

            // Holds the conflicted ids as raw values for the database queries below. The in-memory
            // Local queries compare against conflictedIds directly.
            var conflictedIdList = conflictedIds.Select(id => id.Value).ToList();

            // STEP 1 - CHECK OLD RESOURCES
            // Get all elements in local context with a resource id which is also contained in the conflicted ids list
            var localIds = Context.TravelRateTableElementSet.Local.Where(e => e.TravelRateTableId == trt.Id && conflictedIds.Any(c => c.Value == e.ResourceId)).Select(e => e.ResourceId).Distinct().ToList();
            // Gets unused elements (ignoring locals)
            var travelIds = (await Context.TravelRateTableElementSet.AsNoTracking().Where(e => e.TravelRateTableId == trt.Id && conflictedIdList.Any(id => id == e.ResourceId) && !localIds.Any(id => id == e.ResourceId)).Select(e => e.ResourceId).Distinct().ToListAsync()).Concat(localIds);

            // STEP 2 - CHECK OLD RESOURCE EXPENSES
            // Get all elements in local context with a resource id which is also contained in the conflicted ids list
            var localExpenseIds = Context.TravelRateTableElementExpenseSet.Local.Where(e => e.TravelRateTableId == trt.Id && conflictedIds.Any(c => c.Value == e.ResourceId) && !travelIds.Any(id => id == e.ResourceId)).Select(e => e.ResourceId).Distinct().ToList();
            // Gets unused expenses (ignoring locals)
            var travelExpenseIds = (await Context.TravelRateTableElementExpenseSet.AsNoTracking().Where(e => e.TravelRateTableId == trt.Id && conflictedIdList.Any(id => id == e.ResourceId.Value) && !localExpenseIds.Any(id => id == e.ResourceId)).Select(e => e.ResourceId).Distinct().ToListAsync()).Concat(localExpenseIds);

            // Expense resource ids are read through .Value before being joined with the element
            // ids, giving one sequence of every id referenced by elements or expenses. The
            // sequence is lazy, so it is enumerated again by Count and by each Any below.
            var totalTravelIds = travelIds.Concat(travelExpenseIds.Select(id => id.Value));

            // BUILD RESULT
            var result = conflictedIds.ToList();
            // When nothing is referenced, result is simply a list copy of the input.
            if (totalTravelIds.Count() == 0)
                return result;

            // result is a separate list, so removing from it while iterating conflictedIds does
            // not modify the sequence being enumerated.
            foreach (var curve in conflictedIds)
                if (totalTravelIds.Any(id => id == curve.Value))
                    result.Remove(curve);

            return result;
        }

        /// <summary>
        /// Does the same filtering as GetUnusedResourceIdsAsync, but for resource field value ids.
        /// It checks the default resource fields of elements and then those of expenses, and
        /// returns the input unchanged when the proposal has no saved or Added table.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null)
                throw new System.ArgumentNullException("proposal");
            if (conflictedIds == null)
                throw new System.ArgumentNullException("conflictedIds");

            // Holds the ids as raw values for the database queries. The Local queries below
            // compare against conflictedIds directly.
            var conflictedIdList = conflictedIds.Select(id => id.Value).ToList();

            // Untracked database lookup first. The next statement falls back to an Added table for
            // the proposal from the change tracker.
            var trt = await Context.TravelRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == proposal.Value);
            if (trt == null)
                trt = Context.ChangeTracker.Entries<TravelRateTableData>().SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposal.Value)?.Entity;
            if (trt == null)
                return conflictedIds;

            // STEP 1 - CHECK RESOURCE FIELDS
            // Get all elements in local context with a resource id which is also contained in the conflicted ids list
            var localIds = Context.DefaultTravelResourceFieldInfoSet.Local.Where(d => d.TravelRateTableId == trt.Id && conflictedIds.Any(c => c.Value == d.ResourceFieldValueId)).Select(d => d.ResourceFieldValueId).Distinct().ToList();
            // Gets unused elements (ignoring locals)
            var travelIds = (await Context.DefaultTravelResourceFieldInfoSet.AsNoTracking().Where(d => d.TravelRateTableId == trt.Id && conflictedIdList.Any(id => id == d.ResourceFieldValueId) && !localIds.Any(id => id == d.ResourceFieldValueId)).Select(d => d.ResourceFieldValueId).Distinct().ToListAsync()).Concat(localIds);

            // STEP 2 - CHECK EXPENSE RESOURCE FIELDS
            // Resource fields in expenses is a bit more complex as they are stored in collections and therefore in their own level of caches.
            // Get all elements in local context with a resource id which is also contained in the conflicted ids list
            var localExpenseIds = Context.DefaultTravelExpenseResourceFieldInfoSet.Local.Where(e => e.TravelRateTableId == trt.Id && conflictedIds.Any(c => c.Value == e.ResourceFieldValueId) && !travelIds.Any(id => id == e.ResourceFieldValueId)).Select(e => e.ResourceFieldValueId).Distinct().ToList();
            // Gets unused expenses (ignoring locals)
            var travelExpenseIds = (await Context.DefaultTravelExpenseResourceFieldInfoSet.AsNoTracking().Where(e => e.TravelRateTableId == trt.Id && conflictedIdList.Any(id => id == e.ResourceFieldValueId) && !localExpenseIds.Any(id => id == e.ResourceFieldValueId)).Select(e => e.ResourceFieldValueId).Distinct().ToListAsync()).Concat(localExpenseIds);

            // Here both sequences already hold the field value ids in the same form, so they are
            // joined without unwrapping.
            var totalTravelIds = travelIds.Concat(travelExpenseIds);

            // BUILD RESULT
            var result = conflictedIds.ToList();
            // An empty union means no field value is in use, and a list copy of the input is
            // returned.
            if (totalTravelIds.Count() == 0)
                return result;

            // Removing from the copied result while iterating the original input keeps the
            // enumeration valid. Every input id found in the union is dropped.
            foreach (var curve in conflictedIds)
                if (totalTravelIds.Any(id => id == curve.Value))
                    result.Remove(curve);

            return result;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Turns a loaded data entity into a snapshot; both Find methods use this before calling
        /// the domain factory.
        /// </summary>
        private TravelRateTableSnapshot CreateTravelRateTableDataSnapshot(TravelRateTableData data)
        {
            return DataHelper.GetSnapshot(data);
        }

        /// <summary>
        /// A tracked query by table id, so Update's later mapping changes these same instances. It
        /// loads elements with resources, default resource fields with their values, and expenses
        /// with resources and resource fields, but not destinations. It returns null when no row
        /// matches and, unlike the by-proposal lookups, has no Added fallback.
        /// </summary>
        private async Task<TravelRateTableData> GetTravelRateTable(Guid id)
        {
            return await Context.TravelRateTableSet
                .Include(t => t.Elements).ThenInclude(e => e.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.DefaultResourceFields).ThenInclude(drf => drf.ResourceFieldValue)
                .Include(t => t.Elements).ThenInclude(e => e.Expenses).ThenInclude(ex => ex.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.Expenses).ThenInclude(ex => ex.DefaultResourceFields).ThenInclude(edrf => edrf.ResourceFieldValue)
                .SingleOrDefaultAsync(e => e.Id == id);

        }

        private async Task<TravelRateTableData> GetTravelRateTableMasterData(Guid id)
        {
            return await Context.TravelRateTableSet.SingleOrDefaultAsync(e => e.Id == id);
        }

        private async Task<ResourceLibraryData> GetResourceLibrary(Guid proposal)
        {
            return await Context.ResourceLibrarySet.Include(t => t.Resources).SingleOrDefaultAsync(l => l.ProposalId == proposal);
        }

        /// <summary>
        /// Loads the fullest graph, including destinations. It falls back to a table tracked as
        /// Added for the proposal, whose navigations hold whatever was attached when it was
        /// created. SingleOrDefaultAsync throws if more than one row has the proposal id.
        /// </summary>
        private async Task<TravelRateTableData> GetTravelRateTableByProposal(Guid proposalId)
        {
            var trt = await Context.TravelRateTableSet
                .Include(t => t.Elements).ThenInclude(e => e.Destination)
                .Include(t => t.Elements).ThenInclude(e => e.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.DefaultResourceFields).ThenInclude(drf => drf.ResourceFieldValue)
                .Include(t => t.Elements).ThenInclude(e => e.Expenses).ThenInclude(ex => ex.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.Expenses).ThenInclude(ex => ex.DefaultResourceFields).ThenInclude(derf => derf.ResourceFieldValue)
                .SingleOrDefaultAsync(e => e.ProposalId == proposalId);
            
            // See if this is one we are adding here
            if (trt == null)
                trt = Context.ChangeTracker.Entries<TravelRateTableData>().SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposalId)?.Entity;

            return trt;
        }

        /// <summary>
        /// Loads only elements with resource, destination and expenses for the proposal, using the
        /// same Added-state fallback as the full lookup.
        /// </summary>
        private async Task<TravelRateTableData> GetTravelRateTableMasterDataByProposal(Guid proposalId)
        {
            var trt = await Context.TravelRateTableSet
                .Include(t => t.Elements).ThenInclude(e => e.Resource)
                .Include(t => t.Elements).ThenInclude(e => e.Destination)
                .Include(t => t.Elements).ThenInclude(e => e.Expenses)
                .SingleOrDefaultAsync(e => e.ProposalId == proposalId);
            
            // See if this is one we are adding here
            if (trt == null)
                trt = Context.ChangeTracker.Entries<TravelRateTableData>().SingleOrDefault(e => e.State == EntityState.Added && e.Entity.ProposalId == proposalId)?.Entity;

            return trt;
        }

        /// <summary>
        /// Handles three cases. With no snapshot, an existing row that is not yet conflicted is
        /// flagged Conflicted with a UTC LastSync stamp. A row that is already conflicted is left
        /// alone, so its first LastSync stays. With a row and a snapshot, Update is staged only
        /// when DataHelper.Map reports a change. With no row, a new one is built from the snapshot
        /// and handed back through ref.
        /// </summary>
        private void Update(ref TravelRateTableData dto, TravelRateTableSnapshot snapshot)
        {
            if (snapshot == null)
            {
                // If there is no snapshot but there is a dto, set as conflicted
                if (dto != null && !dto.Conflicted)
                {
                    dto.Conflicted = true;
                    dto.LastSync = DateTime.UtcNow;
                    Context.TravelRateTableSet.Update(dto);
                }
                return;
            }

            // If there is a dto, map and update
            if (dto != null)
            {
                if (DataHelper.Map(dto, snapshot))
                {
                    Context.TravelRateTableSet.Update(dto);
                }
            }
            // if there is no dto, create it
            else
            {
                dto = DataHelper.GetData(snapshot);
                Context.TravelRateTableSet.Add(dto);
            }
        }

        /// <summary>
        /// Compares stored elements with the snapshot by DestinationId. Example: stored {X, Y} and
        /// snapshot {Y, Z} give Y mapped, Z added and X removed. Child changes are collected into
        /// shared result lists and applied afterwards in batches. ToDictionary throws if two stored
        /// elements share a DestinationId.
        /// </summary>
        private void UpdateElements(EntityId tableId, IList<TravelRateTableSnapshot.DestinationElementSnapshot> newElements)
        {
            // Get Destinations from the database
            var elementResults = Context.TravelRateTableElementSet
                .Include(t => t.DefaultResourceFields)
                .Include(t => t.Expenses)
                .Where(r => r.TravelRateTableId == tableId.Value)
                .ToDictionary(r => r.DestinationId);

            // Lists of new (added) or updated results
            List<TravelRateTableElementData> added = new List<TravelRateTableElementData>();
            // Only elements for which Map reports a change go into the updated list, so unchanged
            // elements are not staged.
            List<TravelRateTableElementData> updated = new List<TravelRateTableElementData>();

            // Collects dictionary of flat value updates into one list to update
            var totalResourceFieldUpdateResults = new UpdateDetailResult<DefaultTravelResourceFieldInfoData>();
            // This one accumulator holds expense adds, updates and removals together with its
            // NestedResults for expense resource fields, across all elements.
            var totalExpenseUpdateResults = new NestedUpdateDetailResult<TravelRateTableElementExpenseData, DefaultTravelExpenseResourceFieldInfoData>();

            foreach (var element in newElements)
            {
                TravelRateTableElementData localData;
                // The lookup key is the destination's id value, matching the DestinationId the
                // dictionary was built on.
                if (elementResults.TryGetValue(element.Destination.Id.Value, out localData))
                {
                    if (DataHelper.Map(localData, element, localData.TravelRateTableId)) updated.Add(localData);
                    // The stored fields and expenses are read from the entities loaded above. The
                    // expense resource fields are not included in that query and come from the
                    // same tracked instances that GetTravelRateTable loaded in Update.
                    UpdateTravelDefaultResourceFields(localData, element.ResourceFields, totalResourceFieldUpdateResults);
                    UpdateTravelExpenses(localData, element.ElementExpenses, totalExpenseUpdateResults);
                    // A matched element leaves the dictionary, so after the loop the dictionary
                    // holds only the stored elements missing from the snapshot, which are then
                    // removed.
                    elementResults.Remove(element.Destination.Id.Value);
                }
                else
                {
                    // A new element gets the table id passed in, and its fields and expenses reuse
                    // its DestinationId and TravelRateTableId.
                    localData = DataHelper.GetData(element, tableId.Value);
                    localData.DefaultResourceFields = DataHelper.GetData(element, localData.DestinationId, localData.TravelRateTableId);
                    localData.Expenses = DataHelper.GetElementExpensesData(element, localData.DestinationId, localData.TravelRateTableId);
                    added.Add(localData);
                    // The new element's fields, expenses and expense fields go into the same Added
                    // lists as the children of updated elements, so each set is staged in one
                    // AddRange below.
                    totalResourceFieldUpdateResults.AddedDtos.AddRange(localData.DefaultResourceFields);
                    totalExpenseUpdateResults.AddedDtos.AddRange(localData.Expenses);
                    foreach (var expense in localData.Expenses)
                        totalExpenseUpdateResults.NestedResults.AddedDtos.AddRange(expense.DefaultResourceFields);
                }
            }

            // TravelRateTableElements
            if (added.Count > 0) Context.TravelRateTableElementSet.AddRange(added);
            // Updates are staged only for elements whose mapping reported a change.
            if (updated.Count > 0) Context.TravelRateTableElementSet.UpdateRange(updated);

            // TravelRateTable Element Resource Fields
            if (totalResourceFieldUpdateResults.AddedDtos.Count > 0) Context.DefaultTravelResourceFieldInfoSet.AddRange(totalResourceFieldUpdateResults.AddedDtos);
            // The Count checks skip empty batch calls; each set gets one AddRange and one
            // UpdateRange at most.
            if (totalResourceFieldUpdateResults.UpdatedDtos.Count > 0) Context.DefaultTravelResourceFieldInfoSet.UpdateRange(totalResourceFieldUpdateResults.UpdatedDtos);

            // TravelRateTable Element Expenses
            if (totalExpenseUpdateResults.AddedDtos.Count > 0) Context.TravelRateTableElementExpenseSet.AddRange(totalExpenseUpdateResults.AddedDtos);
            // Expense rows are staged before their nested resource fields, and all adds and
            // updates come before any removal.
            if (totalExpenseUpdateResults.UpdatedDtos.Count > 0) Context.TravelRateTableElementExpenseSet.UpdateRange(totalExpenseUpdateResults.UpdatedDtos);
            //// TravelRateTable Element Expense Resource Fields
            if (totalExpenseUpdateResults.NestedResults.AddedDtos.Count > 0) Context.DefaultTravelExpenseResourceFieldInfoSet.AddRange(totalExpenseUpdateResults.NestedResults.AddedDtos);
            // Nested expense resource fields use the accumulator's NestedResults, which
            // UpdateTravelExpenseDefaultResourceFields fills.
            if (totalExpenseUpdateResults.NestedResults.UpdatedDtos.Count > 0) Context.DefaultTravelExpenseResourceFieldInfoSet.UpdateRange(totalExpenseUpdateResults.NestedResults.UpdatedDtos);

            // Delete all the flat value remnants from database
            if (totalResourceFieldUpdateResults.RemovedDtos.Count > 0) Context.DefaultTravelResourceFieldInfoSet.RemoveRange(totalResourceFieldUpdateResults.RemovedDtos);
            // Removed expenses are the stored ones whose definition id no longer appears in the
            // snapshot for an element that still exists.
            if (totalExpenseUpdateResults.RemovedDtos.Count > 0) Context.TravelRateTableElementExpenseSet.RemoveRange(totalExpenseUpdateResults.RemovedDtos);
            // Removed expense fields are those missing from a matched expense's snapshot.
            if (totalExpenseUpdateResults.NestedResults.RemovedDtos.Count > 0) Context.DefaultTravelExpenseResourceFieldInfoSet.RemoveRange(totalExpenseUpdateResults.NestedResults.RemovedDtos);

            // Delete all the containing remnants from database
            if (elementResults.Count > 0) Context.TravelRateTableElementSet.RemoveRange(elementResults.Values);
        }

        /// <summary>
        /// Compares an element's stored default resource fields with the snapshot by
        /// ResourceFieldId against each snapshot's Definition. Changed matches go to UpdatedDtos,
        /// unmatched snapshots become new rows keyed to the element, and stored fields that are
        /// left over go to RemovedDtos. ToDictionary throws on a duplicate ResourceFieldId.
        /// </summary>
        private void UpdateTravelDefaultResourceFields(TravelRateTableElementData container, IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> snapshots, UpdateDetailResult<DefaultTravelResourceFieldInfoData> results)
        {
            var resourceFieldResults = container.DefaultResourceFields.ToDictionary(v => v.ResourceFieldId);
            foreach (var snapshot in snapshots)
            {
                DefaultTravelResourceFieldInfoData localData;
                if (resourceFieldResults.TryGetValue(snapshot.Definition, out localData))
                {
                    if (DataHelper.Map(localData, snapshot, container.DestinationId, container.TravelRateTableId)) results.UpdatedDtos.Add(localData);
                    // Removing the match leaves only the fields absent from the snapshot, so they
                    // are the ones queued for removal.
                    resourceFieldResults.Remove(snapshot.Definition);
                }
                else
                {
                    results.AddedDtos.Add(DataHelper.GetTravelDefaultResourceFieldData(snapshot, container.DestinationId, container.TravelRateTableId));
                }
            }
            // The removals are only recorded in the shared result; UpdateElements stages them
            // later.
            if (resourceFieldResults.Count > 0) results.RemovedDtos.AddRange(resourceFieldResults.Values);
        }

        /// <summary>
        /// Matches stored expenses by TravelExpenseDefinitionId against each snapshot's ExpenseId.
        /// Matched expenses are mapped and their resource fields are compared into
        /// results.NestedResults. Unmatched snapshots are added, and stored expenses that are left
        /// over are queued for removal.
        /// </summary>
        private void UpdateTravelExpenses(TravelRateTableElementData container, IList<TravelRateTableSnapshot.TravelElementExpenseSnapshot> snapshots, NestedUpdateDetailResult<TravelRateTableElementExpenseData, DefaultTravelExpenseResourceFieldInfoData> results)
        {
            var expenseResults = container.Expenses.ToDictionary(e => e.TravelExpenseDefinitionId);
            foreach (var snapshot in snapshots)
            {
                TravelRateTableElementExpenseData localData;
                if (expenseResults.TryGetValue(snapshot.ExpenseId, out localData))
                {
                    if (DataHelper.Map(localData, snapshot, container.DestinationId, container.TravelRateTableId)) results.UpdatedDtos.Add(localData);
                    // Only matched expenses have their resource fields compared; a newly built
                    // expense is added as a whole in the else branch.
                    UpdateTravelExpenseDefaultResourceFields(localData, snapshot, results.NestedResults);
                    expenseResults.Remove(snapshot.ExpenseId);
                }
                else
                {
                    results.AddedDtos.Add(DataHelper.GetData(snapshot, container.DestinationId, container.TravelRateTableId));
                }
            }
            if (expenseResults.Count > 0) results.RemovedDtos.AddRange(expenseResults.Values);
        }

        /// <summary>
        /// Compares one expense's stored resource fields with its snapshot fields by
        /// ResourceFieldId against Definition. The snapshot's ExpenseId is passed into both mapping
        /// and creation, so each field row is keyed by destination, table and expense definition.
        /// </summary>
        private void UpdateTravelExpenseDefaultResourceFields(TravelRateTableElementExpenseData container, TravelRateTableSnapshot.TravelElementExpenseSnapshot snapshot, UpdateDetailResult<DefaultTravelExpenseResourceFieldInfoData> results)
        {
            var resourceFieldResults = container.DefaultResourceFields.ToDictionary(v => v.ResourceFieldId);
            foreach (var field in snapshot.ResourceFields)
            {
                DefaultTravelExpenseResourceFieldInfoData localData;
                if (resourceFieldResults.TryGetValue(field.Definition, out localData))
                {
                    if (DataHelper.Map(localData, field, container.DestinationId, container.TravelRateTableId, snapshot.ExpenseId)) results.UpdatedDtos.Add(localData);
                    resourceFieldResults.Remove(field.Definition);
                }
                else
                {
                    results.AddedDtos.Add(DataHelper.GetData(field, container.DestinationId, container.TravelRateTableId, snapshot.ExpenseId));
                }
            }
            // Stored fields missing from the snapshot are recorded as removals for UpdateElements
            // to stage.
            if (resourceFieldResults.Count > 0) results.RemovedDtos.AddRange(resourceFieldResults.Values);
        }

        #endregion
    }
}
