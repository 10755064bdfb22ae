/*
 * Keeps a proposal's accounting calendars in two dictionaries keyed by EntityId, an active set and
 * a conflicted set, and reconciles them against incoming sync data. Sync matches each incoming
 * entry by case-insensitive name. Active matches are updated in place, conflicted matches are
 * recreated as active under their old id, and unmatched entries become new calendars. Afterwards,
 * any active calendar whose name is absent from the input moves to the conflicted set. Import
 * appends entries without matching, and each mutating path ends with RaiseOnChanged, whose
 * OnChanged override stamps lastSync with the current UTC time.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class AccountingCalendarLibrary : AggregateRoot
    {
        EntityId proposal;

        IDictionary<EntityId, AccountingCalendar> accountingCalendars;

        /// <summary>
        /// Calendars that were active but missing from a sync input; they stay findable by id and
        /// name and return to the active set when a later sync brings their name back.
        /// </summary>
        IDictionary<EntityId, AccountingCalendar> conflictedAccountingCalendars;

        DateTime? lastSync;

        public EntityId Proposal => proposal;
        public DateTime? LastSync => lastSync;
        /// <summary>
        /// Passing no argument or default(DateTime) stamps the current UTC time; any other value is
        /// stored as given.
        /// </summary>
        public void UpdateSync(DateTime sync = default(DateTime)) {
            lastSync = (sync != default(DateTime) ? sync : DateTime.UtcNow);
        }

        /// <summary>
        /// Runs when RaiseOnChanged fires, so every Sync and every non-empty Import refreshes
        /// lastSync to now.
        /// </summary>
        protected override void OnChanged() {
            base.OnChanged();
            UpdateSync();
        }
        /// <summary>
        /// The active set is searched first, so a name found in both sets returns the active id
        /// without the conflicted flag; a name found in neither returns
        /// AccountingCalendarInfo.Empty.
        /// </summary>
        public AccountingCalendarInfo GetAccountingCalendarInfoBy(StandardName name) {
            var accountingCalendar = GetAccountingCalendarBy(name);
            if(accountingCalendar != null) {
                return AccountingCalendarInfo.Create(accountingCalendar.Id.Value);
            }
            accountingCalendar = GetConflictedAccountingCalendarBy(name);
            if (accountingCalendar != null) {
                return AccountingCalendarInfo.Create(accountingCalendar.Id.Value, conflicted: true);
            }
            return AccountingCalendarInfo.Empty;
        }

        public bool HasAccountingCalendarHours => accountingCalendars.Count > 0;
        public IEnumerable<AccountingCalendar> GetAccountingCalendarHours() => accountingCalendars.Values;
        public AccountingCalendar GetAccountingCalendarBy(EntityId id) => accountingCalendars.TryGetValue(id, out var v) ? v : null;
        /// <summary>
        /// Linear scan with invariant-culture case-insensitive comparison; if several calendars
        /// share a name, the first one enumerated wins.
        /// </summary>
        public AccountingCalendar GetAccountingCalendarBy(StandardName name) => accountingCalendars.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));

        public bool HasConflictedAccountingCalendarHours => conflictedAccountingCalendars.Count > 0;
        public IEnumerable<AccountingCalendar> GetConflictedAccountingCalendarHours() => conflictedAccountingCalendars.Values;
        public AccountingCalendar GetConflictedAccountingCalendarBy(EntityId id) => conflictedAccountingCalendars.TryGetValue(id, out var v) ? v : null;
        public AccountingCalendar GetConflictedAccountingCalendarBy(StandardName name) => conflictedAccountingCalendars.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        /// <summary>
        /// Dictionary.Add throws if a calendar with the same id is already conflicted.
        /// </summary>
        public void AddConflictedAccountingCalendar(AccountingCalendar data) {
            conflictedAccountingCalendars.Add(data.Id, data);
        }
        /// <summary>
        /// Ids that are not present are skipped without error.
        /// </summary>
        public void RemoveConflictedAccountingCalendarHours(IEnumerable<EntityId> unusedIds) {
            foreach (var i in unusedIds) conflictedAccountingCalendars.Remove(i);
        }
        /// <summary>
        /// A null input is treated as empty, which moves every active calendar to the conflicted
        /// set. Two entries with the same name in one call end with the second passed to the Sync
        /// of the calendar created or matched by the first.
        /// </summary>
        public void Sync(IEnumerable<AccountingCalendarSyncDTO> sourceData) {
            sourceData = sourceData ?? Enumerable.Empty<AccountingCalendarSyncDTO>();
            foreach (var dto in sourceData) {
                var exist = GetAccountingCalendarBy(new StandardName(dto.Name));
                if(exist != null) {
                    exist.Sync(dto.Description, dto.AccountingCalendarHours.Select(x => new AccountingHour(x.Key,x.Value)).ToList());
                    continue;
                }
                // Reusing the conflicted calendar's id keeps references to it valid once it is
                // restored to the active set with fresh data.
                var conlictedExist = GetConflictedAccountingCalendarBy(new StandardName(dto.Name));
                if(conlictedExist != null) {
                    accountingCalendars.Add(conlictedExist.Id, AccountingCalendar.Factory.Create(conlictedExist.Id, dto.Name, dto.Description, dto.AccountingCalendarHours.Select(x => new AccountingHour(x.Key, x.Value)).ToList()));
                    conflictedAccountingCalendars.Remove(conlictedExist.Id);
                    continue;
                }
                var newData = AccountingCalendar.Factory.Create(EntityId.NextId(), dto.Name, dto.Description, dto.AccountingCalendarHours.Select(x => new AccountingHour(x.Key, x.Value)).ToList());
                accountingCalendars.Add(newData.Id, newData);
            }
            // Get old data not available in source data
            var newConflictedData = GetNewConflictedData(sourceData);
            // Runs after the loop, so calendars just added or restored already match an input name
            // and are never moved here.
            foreach (var i in newConflictedData) {
                conflictedAccountingCalendars.Add(i.Id, i);
                accountingCalendars.Remove(i.Id);
            }
            // Fires even when nothing changed, so lastSync is updated on every call.
            RaiseOnChanged();
            // Counts every remaining conflicted calendar, including ones left from earlier syncs,
            // not only those moved in this call.
            if (HasConflictedAccountingCalendarHours) {
                Record(new AccountingCalendarLibraryWithConflictedSynced(this));
            }
        }

        /// <summary>
        /// Returns a separate list so the caller can remove from accountingCalendars without
        /// modifying the dictionary during enumeration. Each active calendar scans the whole input;
        /// for example, 10 calendars against 20 entries is up to 200 comparisons.
        /// </summary>
        List<AccountingCalendar> GetNewConflictedData(IEnumerable<AccountingCalendarSyncDTO> sourceData) {
            var results = new List<AccountingCalendar>();
            foreach (var i in this.accountingCalendars.Values) {
                var notExist = !sourceData.Any(d => string.Equals(d.Name, i.Name, StringComparison.InvariantCultureIgnoreCase));
                if (notExist) results.Add(i);
            }
            return results;
        }

        /// <summary>
        /// Unlike Sync, this adds every entry as a new calendar with a fresh id and checks no
        /// names, so importing the same data twice yields duplicate-named calendars.
        /// </summary>
        public void Import(IEnumerable<AccountingCalendarSyncDTO> sourceData) {
            // Empty input returns before RaiseOnChanged, so lastSync keeps its value.
            if (sourceData == null || sourceData.Count() == 0) return;
            foreach (var dto in sourceData) {
                var newData = AccountingCalendar.Factory.Create(EntityId.NextId(), dto.Name, dto.Description, dto.AccountingCalendarHours.Select(x => new AccountingHour(x.Key, x.Value)).ToList());
                accountingCalendars.Add(newData.Id, newData);
            }
            RaiseOnChanged();
        }

        public AccountingCalendarLibrarySnapshot GetSnapshot()
            => new AccountingCalendarLibrarySnapshot {
                Id = id.Value,
                ProposalId = proposal.Value,
                LastSync = lastSync,
                AccountingCalendars = accountingCalendars.Values.Select(r => r.GetSnapshot()).ToList(),
                ConflictedAccountingCalendars = conflictedAccountingCalendars.Values.Select(r => r.GetSnapshot()).ToList()
            };

        private AccountingCalendarLibrary(EntityId id, EntityId proposal) : base(id) {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.accountingCalendars = new Dictionary<EntityId, AccountingCalendar>();
            this.conflictedAccountingCalendars = new Dictionary<EntityId, AccountingCalendar>();
        }

        public static class Factory {
            public static AccountingCalendarLibrary Create(EntityId id, EntityId proposal)
                => new AccountingCalendarLibrary(id, proposal);
            public static AccountingCalendarLibrary CreateFrom(AccountingCalendarLibrarySnapshot snapshot) {
                if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));
                // The initializer replaces the empty dictionaries the constructor created.
                // ToDictionary throws if the snapshot holds two calendars with the same id, and no
                // change is raised, so the stored lastSync survives.
                return new AccountingCalendarLibrary(snapshot.Id, snapshot.ProposalId) {
                    accountingCalendars = snapshot.AccountingCalendars.Select(c => AccountingCalendar.Factory.CreateFrom(c)).ToDictionary(c => c.Id),
                    conflictedAccountingCalendars = snapshot.ConflictedAccountingCalendars.Select(c => AccountingCalendar.Factory.CreateFrom(c)).ToDictionary(c => c.Id),
                    lastSync = snapshot.LastSync
                };
            }
            /// <summary>
            /// Builds a copy bound to the proposal the relocator resolves, with its own id taken
            /// from the relocator and each calendar copied through
            /// AccountingCalendar.Factory.CopyFrom.
            /// </summary>
            public static AccountingCalendarLibrary CopyFrom(AccountingCalendarLibrary source, ProposalRelocator relocator) {
                if (source == null) throw new ArgumentNullException(nameof(source));
                if (relocator == null) throw new ArgumentNullException(nameof(relocator));
                var newProposalId = relocator.Resolve(source.Proposal.Value);
                // Copying onto the proposal the library already belongs to is rejected.
                if (source.Proposal == newProposalId) throw new InvalidOperationException("Cannot copy Accounting Calendar Library Data to same proposal.");
                return new AccountingCalendarLibrary(
                    new EntityId(relocator.SourceData.AccountingCalendars.Relocate(source.Id.Value, null)),
                    newProposalId) {
                    accountingCalendars = source.GetAccountingCalendarHours().Select(e => AccountingCalendar.Factory.CopyFrom(e, relocator)).ToDictionary(e => e.Id),
                    conflictedAccountingCalendars = source.GetConflictedAccountingCalendarHours().Select(e => AccountingCalendar.Factory.CopyFrom(e, relocator)).ToDictionary(e => e.Id),
                    lastSync = source.LastSync
                };
            }
        }
    }
}
