/*
 * Stores accounting calendar libraries and their calendars through an Entity Framework Core
 * context, converting between domain objects and data rows by way of snapshots. Create adds a
 * library row and its calendar rows, and Update reconciles the stored calendar rows against a
 * fresh snapshot. The read methods rebuild a domain library from its row and its calendar rows.
 * Lookups check the database and also entities tracked as Added, so a library created but not yet
 * saved in the same context can still be found, read and updated. Regular and conflicted calendars
 * share one row type, told apart by the Conflicted flag.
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
    /// Holds items of type T in three lists, sorted into added, updated and removed; each list
    /// starts out empty.
    /// </summary>
    public class UpdateDetailResult<T>
    {
        public List<T> AddedDtos = new List<T>();
        public List<T> UpdatedDtos = new List<T>();
        public List<T> RemovedDtos = new List<T>();
    }
    /// <summary>
    /// Same three lists as UpdateDetailResult, plus a nested result for child items of type
    /// TNested.
    /// </summary>
    public class NestedUpdateDetailResult<T, TNested>
    {
        public List<T> AddedDtos = new List<T>();
        public List<T> UpdatedDtos = new List<T>();
        public List<T> RemovedDtos = new List<T>();
        public UpdateDetailResult<TNested> NestedResults = new UpdateDetailResult<TNested>();
    }
    public class AccountingCalendarLibraryRepository : BaseContextProvider, IAccountingCalendarLibraryRepository
    {
        public AccountingCalendarLibraryRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual void Create(AccountingCalendarLibrary library)
        {
            if (library == null)
            {
                throw new ArgumentNullException(nameof(library));
            }

            AccountingCalendarLibrarySnapshot snapshot = library.GetSnapshot();

            // The library row is queued before its calendars; each calendar row points at the
            // library through its id.
            Context.AccountingCalendarLibrarySet.Add(snapshot.GetData());

            CreateAccountingCalendars(library.Id, snapshot);
        }

        public virtual async Task<AccountingCalendarLibrary> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Returns null when no row matches. SingleOrDefaultAsync throws if more than one row
            // has the id.
            AccountingCalendarLibraryData library = await Context.AccountingCalendarLibrarySet.SingleOrDefaultAsync(c => c.Id == id.Value);

            if (library == null)
            {
                return null;
            }

            return AccountingCalendarLibrary.Factory.CreateFrom(CreateAccountingCalendarLibraryDataSnapshot(library));
        }

        public virtual async Task<AccountingCalendarLibrary> FindByProposalAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // This query only sees rows already in the database. A library added through Create
            // but not yet saved is not returned here.
            AccountingCalendarLibraryData library = await Context.AccountingCalendarLibrarySet.SingleOrDefaultAsync(c => c.ProposalId == proposal.Value);

            if (library == null)
            {
                // Falls back to tracked entities in the Added state, so an unsaved library for the
                // proposal can still be read. SingleOrDefault throws if two pending libraries
                // share the proposal.
                library = Context.ChangeTracker.Entries<AccountingCalendarLibraryData>().Where(c => c.State == EntityState.Added && c.Entity.ProposalId == proposal.Value).SingleOrDefault()?.Entity;

                if (library == null)
                    return null;
            }

            return AccountingCalendarLibrary.Factory.CreateFrom(CreateAccountingCalendarLibraryDataSnapshot(library));
        }

        public virtual void Update(AccountingCalendarLibrary library)
        {
            if (library == null)
            {
                throw new ArgumentNullException(nameof(library));
            }

            AccountingCalendarLibraryData library_data = GetAccountingCalendarLibraryData(library.Id);

            // A library cannot be moved to another proposal; the stored ProposalId must match the
            // domain object.
            if (library_data.ProposalId != library.Proposal)
            {
                throw new ArgumentException("Invalid argument", "Proposal");
            }

            AccountingCalendarLibrarySnapshot snapshot = library.GetSnapshot();

            // Calendars are reconciled before the library row is touched, using the same snapshot.
            UpdateAccountingCalendars(library.Id, snapshot);

            library_data.LastSync = snapshot.LastSync;

            // A row still pending insertion is left in the Added state. Only a row that already
            // exists is marked for update.
            if (Context.Entry(library_data).State != EntityState.Added)
            {
                Context.AccountingCalendarLibrarySet.Update(library_data);
            }
        }
        #region [ Library ]
        private void CreateAccountingCalendars(EntityId AccountingCalendarLibraryId, AccountingCalendarLibrarySnapshot snapshot)
        {
            // Nothing is queued when the snapshot carries neither calendar list.
            if (snapshot.AccountingCalendars == null && snapshot.ConflictedAccountingCalendars == null)
                return;

            List<AccountingCalendarData> data_list = snapshot.AccountingCalendars.Select(c =>
            {
                AccountingCalendarData data = c.GetData();
                data.AccountingCalendarLibraryId = AccountingCalendarLibraryId;

                return data;
            }).ToList();

            // Calendars from the conflicted list are stored in the same set, marked Conflicted =
            // true.
            data_list.AddRange(snapshot.ConflictedAccountingCalendars.Select(c =>
            {
                AccountingCalendarData data = c.GetData();
                data.AccountingCalendarLibraryId = AccountingCalendarLibraryId;
                data.Conflicted = true;

                return data;
            }));

            Context.AccountingCalendarSet.AddRange(data_list);
        }
        private AccountingCalendarLibraryData GetAccountingCalendarLibraryData(Guid libraryId)
        {
            // Uses the same two-step lookup as FindByProposalAsync, but by library id: database
            // first, then pending Added entities.
            AccountingCalendarLibraryData data = Context.AccountingCalendarLibrarySet.SingleOrDefault(c => c.Id == libraryId);

            if (data == null)
            {
                data = Context.ChangeTracker.Entries<AccountingCalendarLibraryData>().Where(c => c.State == EntityState.Added && c.Entity.Id == libraryId).SingleOrDefault()?.Entity;

                if (data == null)
                    return null;
            }

            return data;
        }
        #endregion
        #region [ AccountingCalendars ]
        class AccountingCalendarDataComparer : IEqualityComparer<AccountingCalendarData>
        {
            public bool Equals(AccountingCalendarData x, AccountingCalendarData y)
            {
                if (object.ReferenceEquals(x, y))
                    return true;

                if (x == null || y == null)
                    return false;

                // Two rows count as the same calendar when both the Id and the library id match.
                return x.Id == y.Id && x.AccountingCalendarLibraryId == y.AccountingCalendarLibraryId;
            }

            public int GetHashCode(AccountingCalendarData obj)
            {
                return obj.GetHashCode();
            }
        }
        private void UpdateAccountingCalendars(EntityId libraryId, AccountingCalendarLibrarySnapshot snapshot)
        {
            // Merges the tracked rows (including unsaved ones) with the database rows for this
            // library. The comparer drops rows that appear in both sources, and the result is
            // keyed by calendar Id. Every entry still in the dictionary after both loops has no
            // counterpart in the snapshot.
            Dictionary<Guid, AccountingCalendarData> dict = (from c in Context.AccountingCalendarSet.Local where c.AccountingCalendarLibraryId == libraryId.Value select c).Union(from c in Context.AccountingCalendarSet where c.AccountingCalendarLibraryId == libraryId.Value select c, new AccountingCalendarDataComparer()).ToDictionary(d => d.Id);

            List<AccountingCalendarData> dataToAdd = new List<AccountingCalendarData>();
            List<AccountingCalendarData> dataToUpdate = new List<AccountingCalendarData>();

            foreach (AccountingCalendarSnapshot entry in snapshot.AccountingCalendars)
            {
                AccountingCalendarData data;

                if (dict.TryGetValue(entry.Id, out data))
                {
                    // A row is rewritten when Map reports a change or when the row was conflicted
                    // before. Example: a calendar moved from the conflicted list to the regular
                    // list with identical fields still gets updated, because its flag flips from
                    // true to false.
                    if (data.Map(entry) || data.Conflicted)
                    {
                        data.Conflicted = false;
                        dataToUpdate.Add(data);
                    }

                    // Removing the entry marks the row as kept, so it is not deleted at the end.
                    dict.Remove(entry.Id);
                }
                else
                {
                    data = entry.GetData();

                    data.AccountingCalendarLibraryId = libraryId.Value;

                    dataToAdd.Add(data);
                }
            }

            foreach (AccountingCalendarSnapshot entry in snapshot.ConflictedAccountingCalendars)
            {
                AccountingCalendarData data;

                if (dict.TryGetValue(entry.Id, out data))
                {
                    // This mirrors the regular loop. An update is queued on a field change, or
                    // when a previously regular row now has to be flagged as conflicted.
                    if (data.Map(entry) || !data.Conflicted)
                    {
                        data.Conflicted = true;
                        dataToUpdate.Add(data);
                    }

                    dict.Remove(entry.Id);
                }
                else
                {
                    data = entry.GetData();

                    data.AccountingCalendarLibraryId = libraryId.Value;
                    data.Conflicted = true;

                    dataToAdd.Add(data);
                }
            }

            // Snapshot entries with no matching row become new rows, linked to this library.
            if (dataToAdd.Count > 0)
            {
                Context.AccountingCalendarSet.AddRange(dataToAdd);
            }

            if (dataToUpdate.Count > 0)
            {
                // Rows still pending insertion are skipped, so they stay in the Added state and
                // are inserted rather than updated.
                Context.AccountingCalendarSet.UpdateRange(dataToUpdate.Where(d => Context.Entry(d).State != EntityState.Added));
            }

            if (dict.Count > 0)
            {
                // Any calendar row missing from both snapshot lists is deleted.
                Context.AccountingCalendarSet.RemoveRange(dict.Values);
            }
        }
        /// <summary>
        /// Builds a library snapshot from a stored row and splits its calendar rows by the
        /// Conflicted flag into the two snapshot lists.
        /// </summary>
        private AccountingCalendarLibrarySnapshot CreateAccountingCalendarLibraryDataSnapshot(AccountingCalendarLibraryData library)
        {
            AccountingCalendarLibrarySnapshot snapshot = library.GetSnapshot();

            List<AccountingCalendarData> accountingCalendars = GetAccountingCalendars(library.Id);

            snapshot.AccountingCalendars = accountingCalendars.Where(c => !c.Conflicted).Select(c => c.GetSnapshot()).ToList();
            snapshot.ConflictedAccountingCalendars = accountingCalendars.Where(c => c.Conflicted).Select(c => c.GetSnapshot()).ToList();

            return snapshot;
        }
        private List<AccountingCalendarData> GetAccountingCalendars(Guid accountingCalendarLibraryId)
        {
            // Includes tracked rows that are not yet saved, so a library created in this context
            // reads back with all its calendars.
            return (from c in Context.AccountingCalendarSet.Local where c.AccountingCalendarLibraryId == accountingCalendarLibraryId select c).Union(from c in Context.AccountingCalendarSet where c.AccountingCalendarLibraryId == accountingCalendarLibraryId select c, new AccountingCalendarDataComparer()).ToList();
        }
        #endregion

        /// <summary>
        /// Throws when no stored row has this id, or when it belongs to another proposal.
        /// </summary>
        public virtual void Delete(AccountingCalendarLibrary library)
        {
            if (library == null)
            {
                throw new ArgumentNullException(nameof(library));
            }

            var data = Context.AccountingCalendarLibrarySet.Single(i => i.Id == library.Id.Value);
            if (data.ProposalId != library.Proposal.Value)
            {
                throw new ArgumentException("Invalid argument", nameof(library.Proposal));
            }

            // Only the library row is removed by this method; it queues no removal of calendar
            // rows itself.
            Context.AccountingCalendarLibrarySet.Remove(data);
        }
    }
}
