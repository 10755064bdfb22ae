/*
 * Aggregate root for a proposal's travel rate table. It holds rental-car settings, days-per-week
 * and days-per-month values, a timescale, a conflict flag and a map of destination elements keyed
 * by destination id. Factory.Create builds a new table and records TravelRateTableCreated;
 * CreateFrom rebuilds a table from a snapshot and CopyFrom clones one into another proposal, with
 * ids remapped by a ProposalRelocator, and neither records that event. Sync replaces the settings
 * and destinations, Conflict empties the destinations, and Delete runs a callback; each of these
 * records a domain event. GetSnapshot needs a proposal to have been assigned through AssignTo
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Represents a Travel Rate Table, or maximum cost per travel destination.
    /// </summary>
    public sealed class TravelRateTable : AggregateRoot
    {
        private EntityId proposal;
        private StandardName name;
        private StandardText description;
        private bool enableWeeklyRentalCarRate;
        private bool enableWeeklyRentalCarQuantity;
        private bool enableMonthlyRentalCarRate;
        private bool enableMonthlyRentalCarQuantity;
        private DaysPerMonth daysPerMonth;
        private DaysPerWeek daysPerWeek;
        private bool isConflicted;
        private TimeUnit timescale;
        /// <summary>
        /// Keyed by an EntityId rebuilt from each element's destination id. Sync, Load and the two
        /// restoring factories replace the whole dictionary, while Conflict clears it in place.
        /// </summary>
        IDictionary<EntityId, DestinationElement> destinations = new Dictionary<EntityId, DestinationElement>();
        /// <summary>
        /// Stamped with UtcNow by UpdateSync at construction and again in OnChanged. CreateFrom and
        /// CopyFrom overwrite it with the stored or source value.
        /// </summary>
        DateTime lastSync;

        /// <summary>
        /// Private, so tables come only from the nested Factory, which decides whether a creation
        /// event is recorded.
        /// </summary>
        private TravelRateTable(EntityId id,
                               StandardName name,
                               StandardText description,
                               bool enableWeeklyRentalCarRate,
                               bool enableWeeklyRentalCarQuantity,
                               DaysPerWeek daysPerWeek,
                               bool enableMonthlyRentalCarRate,
                               bool enableMonthlyRentalCarQuantity,
                               DaysPerMonth daysPerMonth,
                               TimeUnit timescale) : base(id)
        {
            // Name is the only constructor argument that is checked for null. Description may be
            // null, and GetSnapshot tolerates that.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.description = description;
            this.enableWeeklyRentalCarRate = enableWeeklyRentalCarRate;
            this.enableWeeklyRentalCarQuantity = enableWeeklyRentalCarQuantity;
            this.enableMonthlyRentalCarRate = enableMonthlyRentalCarRate;
            this.enableMonthlyRentalCarQuantity = enableMonthlyRentalCarQuantity;
            // A null daysPerWeek or daysPerMonth falls back to 5 and 28 days respectively;
            // otherwise the field is set from the incoming Value.
            this.daysPerWeek = daysPerWeek?.Value ?? 5;
            this.daysPerMonth = daysPerMonth?.Value ?? 28;
            this.timescale = timescale;
            // Sets lastSync to the current UTC time. An object initializer, which runs after the
            // constructor, can still replace it.
            UpdateSync();
        }

        /// <summary>
        /// Null until AssignTo runs, because no constructor path sets it.
        /// </summary>
        public EntityId Proposal => this.proposal;
        public StandardName Name => this.name;
        public StandardText Description => this.description;
        public bool EnableWeeklyRentalCarRate => this.enableWeeklyRentalCarRate;
        public bool EnableWeeklyRentalCarQuantity => this.enableWeeklyRentalCarQuantity;
        public DaysPerWeek DaysPerWeek => this.daysPerWeek;
        public bool EnableMonthlyRentalCarRate => this.enableMonthlyRentalCarRate;
        public bool EnableMonthlyRentalCarQuantity => this.enableMonthlyRentalCarQuantity;
        public DaysPerMonth DaysPerMonth => this.daysPerMonth;
        public bool IsConflicted => this.isConflicted;
        public TimeUnit Timescale => this.timescale;
        public DateTime LastSync => this.lastSync;

        /// <summary>
        /// DateTime.MinValue, which is also the parameter's default, means "now": UpdateSync()
        /// stamps DateTime.UtcNow, while UpdateSync(someTime) stores someTime as given.
        /// </summary>
        public void UpdateSync(DateTime sync = default) => this.lastSync = sync == DateTime.MinValue ? DateTime.UtcNow : sync;

        /// <summary>
        /// Updates the proposal assigned to this Travel Rate Table.
        /// </summary>
        /// <param name="proposal">Proposal that own the Travel Rate Table.</param>
        public void AssignTo(EntityId proposal) => this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

        /// <summary>
        /// Every change reported through the base class also refreshes lastSync, after the base
        /// handling has run.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            UpdateSync();
        }

        /// <summary>
        /// Updates TRT properties
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="destinations">Destinations of the Travel Rate Table.</param>
        public void Sync(StandardName name,
                        StandardText description,
                        bool enableWeeklyRentalCarRate,
                        bool enableWeeklyRentalCarQuantity,
                        DaysPerWeek daysPerWeek,
                        bool enableMonthlyRentalCarRate,
                        bool enableMonthlyRentalCarQuantity,
                        DaysPerMonth daysPerMonth,
                        IEnumerable<DestinationElement> destinations,
                        TimeUnit timescale)
        {
            // Unlike the constructor, Sync gives no defaults for days per week or days per month;
            // a null value throws ArgumentNullException here.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.daysPerWeek = daysPerWeek ?? throw new ArgumentNullException(nameof(daysPerWeek));
            this.daysPerMonth = daysPerMonth ?? throw new ArgumentNullException(nameof(daysPerMonth));
            this.description = description;
            this.enableWeeklyRentalCarRate = enableWeeklyRentalCarRate;
            this.enableWeeklyRentalCarQuantity = enableWeeklyRentalCarQuantity;
            this.enableMonthlyRentalCarRate = enableMonthlyRentalCarRate;
            this.enableMonthlyRentalCarQuantity = enableMonthlyRentalCarQuantity;
            this.timescale = timescale;
            // A null destinations argument empties the table rather than throwing.
            destinations = destinations ?? new List<DestinationElement>();
            // Destinations sharing one destination id make ToDictionary throw ArgumentException.
            // The settings above are already assigned by that point.
            this.destinations = destinations.ToDictionary(d => new EntityId(d.Destination.Id.Value));
            // A successful sync clears any conflict state set earlier by Conflict.
            this.isConflicted = false;
            RaiseOnChanged();

            Record(new TravelRateTableSynced(this));
        }

        public void Conflict()
        {
            this.isConflicted = true;
            // The values are copied into an array before Clear, so the TravelRateTableConflicted
            // event still receives the destinations that were removed.
            var list = this.destinations.Values.ToArray();
            this.destinations.Clear();
            this.RaiseOnChanged();

            this.Record(new TravelRateTableConflicted(this, list));
        }

        /// <summary>
        /// Returns the dictionary's live value collection, not a copy. A later Conflict empties it
        /// too, but Sync or Load swap in a new dictionary that this collection does not follow.
        /// </summary>
        public IEnumerable<DestinationElement> GetDestinations() => this.destinations.Values;
        public DestinationElement GetDestination(EntityId destination)
        {
            // Returns null for an unknown destination. Matching relies on EntityId equality
            // against keys built from destination ids.
            return this.destinations.TryGetValue(destination, out var _value) ? _value : null;
        }

        public void Load(IEnumerable<DestinationElement> destinations)
        {
            // Replaces the destinations without raising a change, refreshing lastSync or recording
            // an event; the factories use it to restore state. A null input throws, and duplicate
            // destination ids throw ArgumentException.
            this.destinations = destinations.ToDictionary(e => new EntityId(e.Destination.Id.Value));
        }

        public TravelRateTableSnapshot GetSnapshot()
        {
            // Reads proposal.Value directly, so AssignTo must have run first; description is the
            // only value allowed to be null. Destinations appear in dictionary enumeration order.
            TravelRateTableSnapshot snapshot = new TravelRateTableSnapshot
            {
                Id = this.id.Value,
                ProposalId = this.proposal.Value,
                Name = this.Name.Value,
                LastSync = this.lastSync,
                Description = this.description?.Value,
                EnableWeeklyRentalCarRate = this.enableWeeklyRentalCarRate,
                EnableWeeklyRentalCarQuantity = this.enableWeeklyRentalCarQuantity,
                DaysPerWeek = this.daysPerWeek.Value,
                EnableMonthlyRentalCarRate = this.enableMonthlyRentalCarRate,
                EnableMonthlyRentalCarQuantity = this.enableMonthlyRentalCarQuantity,
                DaysPerMonth = this.daysPerMonth.Value,
                IsConflicted = this.isConflicted,
                Timescale = this.timescale,
                Destinations = this.destinations.Values.Select(d => d.GetSnapshot()).ToList(),
            };

            return snapshot;
        }

        public static void Delete(TravelRateTable table, Action<TravelRateTable> onDelete)
        {
            if (table is null) { throw new ArgumentNullException(nameof(table)); }

            // The callback runs before the TravelRateTableDelete event is recorded, so an
            // exception thrown from it leaves no event behind. A null callback is skipped.
            onDelete?.Invoke(table);

            table.Record(new TravelRateTableDelete(table));
        }

        #region Factories

        public static class Factory
        {
            public static TravelRateTable Create(EntityId id,
                                                 StandardName name,
                                                 StandardText description,
                                                 bool enableWeeklyRentalCarRate,
                                                 bool enableWeeklyRentalCarQuantity,
                                                 DaysPerWeek daysPerWeek,
                                                 bool enableMonthlyRentalCarRate,
                                                 bool enableMonthlyRentalCarQuantity,
                                                 DaysPerMonth daysPerMonth,
                                                 TimeUnit timescale)
            {
                // The new table has no proposal yet, so callers must call AssignTo before
                // GetSnapshot.
                var table = new TravelRateTable(id, name, description, enableWeeklyRentalCarRate, enableWeeklyRentalCarQuantity, daysPerWeek, enableMonthlyRentalCarRate, enableMonthlyRentalCarQuantity, daysPerMonth, timescale);

                // Only this factory records TravelRateTableCreated; the restoring and copying
                // factories do not.
                table.Record(new TravelRateTableCreated(table));

                return table;
            }

            public static TravelRateTable CreateFrom(TravelRateTableSnapshot snapshot)
            {
                // A null snapshot throws here, unlike RateInfo.Factory.CreateFrom, which returns
                // null for a null snapshot.
                if (snapshot is null) { throw new ArgumentNullException(nameof(snapshot)); }

                var _destinations = new List<DestinationElement>();
                foreach (var destination in snapshot.Destinations)
                {
                    var _expenses = new List<ElementExpense>();
                    foreach (var expense in destination.ElementExpenses)
                    {
                        // A deferred LINQ query: the resource fields are built when the consumer
                        // enumerates the sequence, not at this line.
                        var _exp_resourceFields = expense.ResourceFields.Select(rf => ResourceFieldInfo.Create(rf.Definition, rf.Value, rf.Conflicted));

                        // Any of the three RateInfo snapshots may be null, which gives a null
                        // RateInfo instead of an exception.
                        var rateInfo = RateInfo.Factory.CreateFrom(expense.RateInfo);
                        var rateInfo2 = RateInfo.Factory.CreateFrom(expense.RateInfo2);
                        var rateInfo3 = RateInfo.Factory.CreateFrom(expense.RateInfo3);
                        var elementExpense = new ElementExpense(expense.ExpenseId,
                                                                rateInfo,
                                                                rateInfo2,
                                                                rateInfo3,
                                                                expense.IsDefaultRateOverride,
                                                                expense.IsDefaultRate2Override,
                                                                expense.IsDefaultRate3Override,
                                                                ResourceInfo.CreateFrom(expense.Resource),
                                                                _exp_resourceFields);
                        _expenses.Add(elementExpense);
                    }

                    var _resourceFields = destination.ResourceFields.Select(rf => ResourceFieldInfo.Create(rf.Definition, rf.Value, rf.Conflicted));

                    var destinationElement = new DestinationElement(DestinationInfo.CreateFrom(destination.Destination),
                                               ResourceInfo.CreateFrom(destination.Resource),
                                               _resourceFields,
                                               new Content(destination.Comment),
                                               _expenses);
                    _destinations.Add(destinationElement);
                }

                // The object initializer runs after the constructor, so the stored conflict flag
                // and sync time replace the false default and the UtcNow stamp set by UpdateSync.
                var table = new TravelRateTable(snapshot.Id,
                                                snapshot.Name,
                                                snapshot.Description,
                                                snapshot.EnableWeeklyRentalCarRate,
                                                snapshot.EnableWeeklyRentalCarQuantity,
                                                snapshot.DaysPerWeek,
                                                snapshot.EnableMonthlyRentalCarRate,
                                                snapshot.EnableMonthlyRentalCarQuantity,
                                                snapshot.DaysPerMonth,
                                                snapshot.Timescale)
                {
                    isConflicted = snapshot.IsConflicted,
                    lastSync = snapshot.LastSync
                };
                // Destinations are loaded and the proposal assigned after construction, with no
                // change raised and no event recorded.
                table.Load(_destinations);
                table.AssignTo(snapshot.ProposalId);
                return table;
            }

            public static TravelRateTable CopyFrom(TravelRateTable source, ProposalRelocator relocator)
            {
                if (source is null) { throw new ArgumentNullException(nameof(source)); }
                if (relocator is null) { throw new ArgumentNullException(nameof(relocator)); }

                // Maps the source proposal id to the target proposal. If it resolves to the same
                // proposal, the copy is refused.
                var newProposalId = relocator.Resolve(source.Proposal.Value);

                if (source.Proposal == newProposalId) { throw new InvalidOperationException("Cannot copy Travel Rate Table to same proposal."); }

                // The copy gets a relocated id and keeps the source's settings, conflict flag and
                // last sync time.
                var entity = new TravelRateTable(relocator.SourceData.TravelRateTable.Relocate(source.Id.Value),
                                                             source.Name,
                                                             source.Description,
                                                             source.EnableWeeklyRentalCarRate,
                                                             source.EnableWeeklyRentalCarQuantity,
                                                             source.DaysPerWeek,
                                                             source.EnableMonthlyRentalCarRate,
                                                             source.EnableMonthlyRentalCarQuantity,
                                                             source.DaysPerMonth,
                                                             source.Timescale)
                {
                    isConflicted = source.IsConflicted,
                    lastSync = source.LastSync
                };

                // Each destination id, resource, resource field and field value, and each expense
                // id and expense resource, is resolved through the relocator. The comment, the
                // three RateInfo values and the override flags are passed on without remapping. An
                // expense with no resource gets ResourceInfo.Empty.
                var _destinations = source.GetDestinations()
                    .Select(e => new DestinationElement(
                        DestinationInfo.Create(relocator.SourceData.Destinations.Resolve(e.Destination.Id.Value), e.Destination.Conflicted),
                        ResourceInfo.Create(relocator.SourceData.Resources.Resolve(e.Resource.Id.Value),
                        (string)e.Resource.InputType,
                        e.Resource.Conflicted),
                        e.GetResourceFieldInfoList().Select(info => ResourceFieldInfo.Create(relocator.SourceData.ResourceFields.Resolve(info.Definition),
                                                                                                relocator.SourceData.ResourceFields.Values.Resolve(info.Value),
                                                                                                info.Conflicted)),
                        e.Comment,
                        e.GetElementExpenses().Select(expense => new ElementExpense(relocator.SourceData.TravelExpenses.Resolve(expense.Expense.Value),
                                                                                    expense.RatesInfo,
                                                                                    expense.RatesInfo2,
                                                                                    expense.RatesInfo3,
                                                                                    expense.IsDefaultRateOverride,
                                                                                    expense.IsDefaultRate2Override,
                                                                                    expense.IsDefaultRate3Override,
                                                                                    expense.Resource.HasValue ? ResourceInfo.Create(relocator.SourceData.Resources.Resolve(expense.Resource.Id.Value), expense.Resource.InputType, expense.Resource.Conflicted) : ResourceInfo.Empty,
                                                                                    expense.GetResourceFieldInfoList().Select(expenseInfo => ResourceFieldInfo.Create(relocator.SourceData.ResourceFields.Resolve(expenseInfo.Definition),
                                                                                                                                                                      relocator.SourceData.ResourceFields.Values.Resolve(expenseInfo.Value),
                                                                                                                                                                      expenseInfo.Conflicted))))));
                // Load enumerates the outer query here, so the relocator resolves destination and
                // expense ids at this point. The inner resource-field queries stay deferred until
                // their consumers enumerate them.
                entity.Load(_destinations);
                // Assigned last, to the resolved target proposal; no creation event is recorded
                // for a copy.
                entity.AssignTo(newProposalId);
                return entity;
            }
        }

        #endregion
    }
}
