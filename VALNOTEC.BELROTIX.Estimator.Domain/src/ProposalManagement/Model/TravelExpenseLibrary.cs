/*
 * TravelExpenseLibrary is the aggregate that holds one proposal's travel expense definitions,
 * keyed by id, along with the time of its last sync. Sync reconciles the set against incoming DTOs
 * by case-insensitive name, records domain events for additions and removals, and raises a change.
 * Import only appends. Snapshots and the nested Factory persist, restore and copy the library to
 * another proposal through a ProposalRelocator.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using DomainEvents;
    using Estimator.Data.Proposal;
    using Estimator.Data.Proposal.Sync;
    using SharedKernel;
    using SharedKernel.ValueObjects;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TravelExpenseLibrary : AggregateRoot
    {
        EntityId proposal;
        IDictionary<EntityId, TravelExpenseDefinition> expenseDefinitions;
        /// <summary>
        /// Null until a sync time is stamped or restored from a snapshot.
        /// </summary>
        DateTime? lastSync;

        TravelExpenseLibrary(EntityId id, EntityId proposal) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            expenseDefinitions = new Dictionary<EntityId, TravelExpenseDefinition>();
        }

        public EntityId Proposal => proposal;

        public DateTime? LastSync => lastSync;

        /// <summary>
        /// The default DateTime stands for "now", so an explicit DateTime.MinValue is also replaced
        /// by the current UTC time.
        /// </summary>
        public void UpdateSync(DateTime sync = default(DateTime))
        {
            lastSync = sync == default(DateTime) ? DateTime.UtcNow : sync;
        }

        public int Count => expenseDefinitions.Count;

        public EntityId ResolveIdBy(StandardName name)
        {
            return GetExpenseDefinitionBy(name)?.Id;
        }

        public IEnumerable<TravelExpenseDefinition> GetExpenseDefinitions()
        {
            return expenseDefinitions.Values;
        }

        public TravelExpenseDefinition GetExpenseDefinitionBy(EntityId id)
        {
            return expenseDefinitions.TryGetValue(id, out TravelExpenseDefinition result) ? result : null;
        }

        /// <summary>
        /// Matching ignores case, so "hotel" finds a definition named "Hotel"; the first match in
        /// dictionary order wins, and null is returned when none match.
        /// </summary>
        public TravelExpenseDefinition GetExpenseDefinitionBy(StandardName name)
        {
            return expenseDefinitions.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Whenever the base change hook runs, the sync time is restamped with the current UTC
        /// time.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            UpdateSync();
        }

        public void Sync(IEnumerable<TravelExpenseDefinitionSyncDTO> sourceData)
        {
            // A null source is treated as empty, which makes the removal pass below delete every
            // definition.
            sourceData = sourceData ?? Enumerable.Empty<TravelExpenseDefinitionSyncDTO>();

            var added = new List<TravelExpenseDefinition>();

            foreach (var data in sourceData)
            {
                // The lookup searches the dictionary, which already includes definitions added
                // earlier in this loop. So if "Taxi" appears twice in the source, the second entry
                // updates the first one instead of adding a duplicate.
                var expense = GetExpenseDefinitionBy(data.Name);
                if (expense != null)
                {
                    expense.Sync(data.Position, data.DefaultQuantityFormula);
                }
                else
                {
                    var newExpense = TravelExpenseDefinition.Factory.CreateFrom(data);
                    expenseDefinitions.Add(newExpense.Id, newExpense);
                    added.Add(newExpense);
                }
            }

            // Definitions just added always survive, since their names come from the source. The
            // removals are collected into a list first, because removing entries while enumerating
            // the dictionary would throw.
            var removed = expenseDefinitions.Values.Where(e => !sourceData.Any(sd => string.Equals(sd.Name, e.Name, StringComparison.InvariantCultureIgnoreCase))).ToList();
            foreach (var expense in removed)
            {
                expenseDefinitions.Remove(expense.Id);
            }

            // The change is raised even when nothing was added, updated or removed.
            RaiseOnChanged();

            if (added.Count > 0)
            {
                Record(new TravelExpenseLibraryAdded(added, proposal));
            }

            if (removed.Count > 0)
            {
                Record(new TravelExpenseLibraryDeleted(removed, proposal));
            }
        }

        /// <summary>
        /// Unlike Sync, there is no name matching, no removal and no event recording. A null or
        /// empty input returns without raising a change, and a definition whose id is already
        /// present makes Add throw.
        /// </summary>
        public void Import(IEnumerable<TravelExpenseDefinitionSyncDTO> sourceData)
        {
            if (sourceData == null || sourceData.Count() == 0)
            {
                return;
            }

            foreach (var data in sourceData)
            {
                var expense = TravelExpenseDefinition.Factory.CreateFrom(data);
                expenseDefinitions.Add(expense.Id, expense);
            }

            RaiseOnChanged();
        }

        public TravelExpenseLibrarySnapshot GetSnapshot()
        {
            return new TravelExpenseLibrarySnapshot
            {
                Id = id.Value,
                ProposalId = proposal.Value,
                LastSync = lastSync,
                ExpenseDefinitions = expenseDefinitions.Values.Select(d => d.GetSnapshot()).ToList(),
            };
        }

        public static class Factory
        {
            public static TravelExpenseLibrary Create(EntityId id, EntityId proposal)
            {
                return new TravelExpenseLibrary(id, proposal);
            }
            public static TravelExpenseLibrary CreateFrom(TravelExpenseLibrarySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                // The initializer replaces the empty dictionary created by the constructor.
                // ToDictionary throws if two snapshot definitions share an id, and the saved sync
                // time is kept rather than restamped.
                return new TravelExpenseLibrary(snapshot.Id, snapshot.ProposalId)
                {
                    expenseDefinitions = snapshot.ExpenseDefinitions.Select(d => TravelExpenseDefinition.Factory.CreateFrom(d)).ToDictionary(d => d.Id),
                    lastSync = snapshot.LastSync,
                };
            }

            public static TravelExpenseLibrary CopyFrom(TravelExpenseLibrary source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }
                if (relocator == null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }

                // The relocator maps the source proposal to its destination. A destination that
                // compares equal to the source is rejected.
                var destionationProposal = relocator.Resolve(source.Proposal.Value);
                if (source.Proposal == destionationProposal)
                {
                    throw new InvalidOperationException($"Cannot copy Curve Library Data to same proposal.");
                }

                var id = new EntityId(relocator.SourceData.TravelExpenses.Relocate(source.Id.Value));

                // Each definition is copied through the same relocator, and the source's last sync
                // time is carried over.
                return new TravelExpenseLibrary(id, destionationProposal)
                {
                    expenseDefinitions = source.GetExpenseDefinitions().Select(d => TravelExpenseDefinition.Factory.CopyFrom(d, relocator)).ToDictionary(d => d.Id),
                    lastSync = source.LastSync,
                };
            }
        }
    }
}
