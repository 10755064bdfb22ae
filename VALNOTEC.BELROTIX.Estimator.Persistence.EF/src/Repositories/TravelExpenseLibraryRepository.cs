/*
 * Converts travel expense libraries between the domain aggregate and EF Core rows: one library row
 * plus its expense definition rows, all staged on the shared EstimatorDatabaseContext. Reads build
 * a library snapshot and its definition snapshots, then hand them to the aggregate factory.
 * Lookups also check entities the context tracks but has not saved, so work staged earlier in the
 * same context stays visible. Create, Update and Delete only stage changes and never call
 * SaveChanges; the caller must save afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class TravelExpenseLibraryRepository : BaseContextProvider, ITravelExpenseLibraryRepository
    {
        public TravelExpenseLibraryRepository(EstimatorDatabaseContext context) : base(context) {}

        /// <summary>
        /// Queries only the database, not unsaved Added entries. SingleOrDefaultAsync returns null
        /// when no row matches and throws when several do.
        /// </summary>
        public virtual async Task<TravelExpenseLibrary> FindByAsync(EntityId id) {
            if (id == null) { throw new ArgumentNullException(nameof(id)); }

            var result = await Context.TravelExpenseLibrarySet
                .SingleOrDefaultAsync(e => e.Id == id.Value);

            if (result == null) { return null; }

            return TravelExpenseLibrary.Factory.CreateFrom(CreateTravelExpenseLibraryDataSnapshot(result));
        }

        public virtual async Task<TravelExpenseLibrary> FindByProposalAsync(EntityId proposalId) {
            if (proposalId == null) { throw new ArgumentNullException(nameof(proposalId)); }
            var result = await Context.TravelExpenseLibrarySet
                .FirstOrDefaultAsync(e => e.ProposalId == proposalId.Value);
            if (result == null)
            {
                // The query above cannot see libraries added but not yet saved, so this falls back
                // to the change tracker's Added entries. SingleOrDefault throws if two pending
                // libraries share the proposal.
                result = Context.ChangeTracker.Entries<TravelExpenseDefinitionLibraryData>().SingleOrDefault(e =>
                    e.State == EntityState.Added && e.Entity.ProposalId == proposalId.Value)?.Entity;
                if (result == null)
                    return null;
            }
            return TravelExpenseLibrary.Factory.CreateFrom(CreateTravelExpenseLibraryDataSnapshot(result));
        }

        /// <summary>
        /// Stages the library row and, through CreateTravelExpenses, one definition row per
        /// snapshot definition, each linked to this library's id.
        /// </summary>
        public virtual void Create(TravelExpenseLibrary data) {
            if (data == null) { throw new ArgumentNullException(nameof(data)); }

            var s = data.GetSnapshot();

            Context.TravelExpenseLibrarySet.Add(DataHelper.GetData(s));
            this.CreateTravelExpenses(data.Id, s);
        }
        public virtual void Update(TravelExpenseLibrary data) {
            if (data == null) { throw new ArgumentNullException(nameof(data)); }

            var landLibraryData = this.GetTravelExpenseLibraryData(data.Id.Value);

            // A library cannot be moved to another proposal; a mismatch is rejected before any
            // definition is touched.
            if (landLibraryData.ProposalId != data.Proposal.Value)
            {
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }
            var snapshot = data.GetSnapshot();
            this.UpdateTravelExpenses(data.Id, snapshot);
            landLibraryData.LastSync = snapshot.LastSync;
            // A row still in Added state is left alone, so its pending insert stays an insert
            // rather than being re-marked as an update.
            if (Context.Entry(landLibraryData).State != EntityState.Added)
            {
                Context.TravelExpenseLibrarySet.Update(landLibraryData);
            }
        }

        /// <summary>
        /// Checks the database first, then pending Added entries. Returns null when neither has the
        /// id.
        /// </summary>
        private TravelExpenseDefinitionLibraryData GetTravelExpenseLibraryData(Guid libraryId)
        {
            var result = Context.TravelExpenseLibrarySet.SingleOrDefault(e => e.Id == libraryId);

            if (result == null)
            {
                result = Context.ChangeTracker.Entries<TravelExpenseDefinitionLibraryData>().SingleOrDefault(e =>
                    e.State == EntityState.Added && e.Entity.Id == libraryId)?.Entity;
            }
            return result;
        }

        private TravelExpenseLibrarySnapshot CreateTravelExpenseLibraryDataSnapshot(TravelExpenseDefinitionLibraryData travelExpenseLibrary)
        {
            var snapshot = DataHelper.GetSnapshot(travelExpenseLibrary);
            var expenses = GetTravelExpenses(travelExpenseLibrary.Id);
            snapshot.ExpenseDefinitions = expenses.Select(e => DataHelper.GetSnapshot(e)).ToList();
            return snapshot;
        }

        private List<TravelExpenseDefinitionData> GetTravelExpenses(Guid travelExpenseLibraryId)
        {
            // Local lists tracked entities, including unsaved ones, while the second sequence runs
            // against the database. The union keeps each definition once. For example, saved A and
            // newly added B give Local {A, B} and query {A}, and the result is {A, B}.
            var local = Context.TravelExpenseDefinitionSet.Local.Where(e => e.TravelExpenseLibraryId == travelExpenseLibraryId);
            var queried = Context.TravelExpenseDefinitionSet.Where(e => e.TravelExpenseLibraryId == travelExpenseLibraryId);

            return local.Union(queried, new TravelExpenseDefinitionDataComparer()).ToList();
        }

        private class TravelExpenseDefinitionDataComparer : IEqualityComparer<TravelExpenseDefinitionData>
        {
            public bool Equals(TravelExpenseDefinitionData x, TravelExpenseDefinitionData y)
            {
                if (ReferenceEquals(x, y)) { return true; }
                if (x == null || y == null) { return false; }
                // Two definitions match when both their own id and their library id are equal.
                return x.Id == y.Id && x.TravelExpenseLibraryId == y.TravelExpenseLibraryId;
            }

            public int GetHashCode(TravelExpenseDefinitionData obj)
            {
                // This uses the object's own hash, not the ids. Union relies on EF Core returning
                // the already-tracked instance for a tracked row, so a row found by both the local
                // and queried sides is the same object.
                return obj.GetHashCode();
            }
        }

        private void CreateTravelExpenses(EntityId travelExpenseLibraryId, TravelExpenseLibrarySnapshot snapshot)
        {
            // A snapshot without a definition list adds no child rows.
            if (snapshot.ExpenseDefinitions == null) { return; }

            var expenses = snapshot.ExpenseDefinitions.Select(e =>
            {
                var data = DataHelper.GetData(e);
                data.TravelExpenseLibraryId = travelExpenseLibraryId;

                return data;

            }).ToList();

            Context.TravelExpenseDefinitionSet.AddRange(expenses);
        }

        private void UpdateTravelExpenses(EntityId libraryId, TravelExpenseLibrarySnapshot snapshot)
        {
            // Existing definitions are keyed by id, from tracked and stored rows together.
            // ToDictionary throws if two distinct instances share an id.
            var expenseDictionary = Context.TravelExpenseDefinitionSet.Local.Where(e => e.TravelExpenseLibraryId == libraryId.Value).Union(Context.TravelExpenseDefinitionSet.Where(e => e.TravelExpenseLibraryId == libraryId.Value), new TravelExpenseDefinitionDataComparer()).ToDictionary(d => d.Id, d => d);
            var expensesToAdd = new List<TravelExpenseDefinitionData>();
            var expensesToUpdate = new List<TravelExpenseDefinitionData>();

            foreach (var snapshotChild in snapshot.ExpenseDefinitions)
            {
                if (expenseDictionary.TryGetValue(snapshotChild.Id, out var data))
                {
                   // A matched row is queued for update only when DataHelper.Map reports a change.
                   if( DataHelper.Map(data, snapshotChild))
                       expensesToUpdate.Add(data);

                    // Each matched id is removed here, so the dictionary ends up holding only rows
                    // the snapshot no longer contains. For example, stored {A, B, C} against
                    // snapshot {A, D} maps A, adds D, and leaves B and C for deletion.
                    expenseDictionary.Remove(snapshotChild.Id);
                }
                else
                {
                    data = DataHelper.GetData(snapshotChild);
                    data.TravelExpenseLibraryId = libraryId.Value;
                    expensesToAdd.Add(data);
                }
            }

            if (expensesToAdd.Count > 0)
            {
                this.Context.TravelExpenseDefinitionSet.AddRange(expensesToAdd);
            }

            if (expensesToUpdate.Count > 0)
            {
                // Rows that are still pending inserts are skipped, so they keep their Added state.
                this.Context.TravelExpenseDefinitionSet.UpdateRange(expensesToUpdate.Where(e => Context.Entry(e).State != EntityState.Added));
            }

            if (expenseDictionary.Count > 0)
            {
                // Rows in four related sets that reference a dropped definition id are removed
                // along with the definitions themselves, so no staged row still points at a
                // deleted definition.
                var expenseIdList = expenseDictionary.Keys.Select(k => k).ToList();
                this.Context.TravelExpenseSet.RemoveRange(this.Context.TravelExpenseSet.Where(e => expenseIdList.Any(id => id == e.TravelExpenseId)));
                this.Context.TravelExpenseResourceFieldInfoSet
                    .RemoveRange(this.Context.TravelExpenseResourceFieldInfoSet.Where(e => expenseIdList.Any(id => id == e.TravelExpenseId)));
                this.Context.TravelEstimateExpenseSet
                    .RemoveRange(this.Context.TravelEstimateExpenseSet.Where(e => expenseIdList.Any(id => id == e.TravelExpenseId)));
                this.Context.TravelRateTableElementExpenseSet
                    .RemoveRange(this.Context.TravelRateTableElementExpenseSet.Where(e => expenseIdList.Any(id => id == e.TravelExpenseDefinitionId)));
                this.Context.TravelExpenseDefinitionSet.RemoveRange(expenseDictionary.Values);
            }
        }

        /// <summary>
        /// Throws when no stored row has this id, or when it belongs to another proposal.
        /// </summary>
        public virtual void Delete(TravelExpenseLibrary library)
        {
            if (library == null)
            {
                throw new ArgumentNullException(nameof(library));
            }

            // Unlike the lookups above, this checks only stored rows, so a library added but not
            // yet saved is not found here.
            var data = Context.TravelExpenseLibrarySet.Single(i => i.Id == library.Id.Value);
            if (data.ProposalId != library.Proposal.Value)
            {
                throw new ArgumentException("Invalid argument", nameof(library.Proposal));
            }

            // Only the library row is staged for removal; this method does not touch definition
            // rows.
            Context.TravelExpenseLibrarySet.Remove(data);
        }
    }
}
