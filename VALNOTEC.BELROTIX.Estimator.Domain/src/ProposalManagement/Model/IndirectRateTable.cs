/*
 * Models a proposal's indirect rate table as an entity that holds its settings plus one element
 * per indirect pool, where each element pairs a pool with its rate entries. Elements sit in a
 * dictionary keyed by an EntityId rebuilt from the pool's Id value, so a pool appears at most
 * once. Sync and Load replace the whole element set. The nested Factory builds a table new, from a
 * persisted snapshot, or as a copy into another proposal through a ProposalRelocator, and the last
 * two call Load and then AssignTo. A not-found exception reports a missing table by name or by id.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class IndirectRateTable : DataBaseEntity
    {
        /// <summary>
        /// Stays null until AssignTo runs, and Factory.Create does not set it, so GetSnapshot,
        /// which reads proposal.Value, needs AssignTo to have been called first.
        /// </summary>
        private EntityId proposal;
        private StandardText description;
        private string algorithmData;
        private string totalPriceElementName;
        private StandardName timescale;
        private OptionalName assetTable;
        private bool isOverride;
        /// <summary>
        /// Keyed by each element's indirect pool id, and only ever replaced as a whole by Sync or
        /// Load, never edited entry by entry.
        /// </summary>
        private IDictionary<EntityId, IndirectRateTableElement> elements;

        private IndirectRateTable(EntityId id, StandardName name, StandardText description, string algorithmData,
            string totalPriceElementName, StandardName timescale, OptionalName assetTable, bool isOverride)
            : base(id, name)
        {
            this.algorithmData = algorithmData;
            this.totalPriceElementName = totalPriceElementName;
            // Only timescale is rejected when null here; description, asset table and the strings
            // are stored as given.
            this.timescale = timescale ?? throw new ArgumentNullException(nameof(timescale));
            this.description = description;
            this.assetTable = assetTable;
            this.isOverride = isOverride;
            elements = new Dictionary<EntityId, IndirectRateTableElement>();
        }

        public EntityId Proposal => proposal;

        public StandardText Description => description;

        public string AlgorithmData => algorithmData;

        public string TotalPriceElementName => totalPriceElementName;

        public StandardName Timescale => timescale;

        public OptionalName AssetTable => assetTable;

        public bool IsOverride => isOverride;

        public void AssignTo(EntityId proposal)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
        }

        /// <summary>
        /// Renames through the base Update, then overwrites every setting and rebuilds the element
        /// dictionary from the given sequence.
        /// </summary>
        public void Sync(StandardName name, StandardText description, string algorithmData,
            string totalPriceElementName, StandardName timescale, OptionalName assetTable, bool isOverride, IEnumerable<IndirectRateTableElement> elements)
        {
            Update(name);

            this.description = description;
            this.algorithmData = algorithmData;
            this.totalPriceElementName = totalPriceElementName;
            this.timescale = timescale;
            this.assetTable = assetTable;
            this.isOverride = isOverride;

            // A null sequence becomes an empty table rather than an error.
            elements = elements ?? new List<IndirectRateTableElement>();
            // ToDictionary throws ArgumentException if two elements share a pool id, for example
            // two elements both for pool 7.
            this.elements = elements.ToDictionary(e => new EntityId(e.IndirectPool.Id.Value));
        }

        public IEnumerable<IndirectRateTableElement> GetElements()
        {
            // Returns the current dictionary's Values view; a later Sync or Load swaps in a new
            // dictionary, so a view taken earlier keeps showing the old elements.
            return elements.Values;
        }

        public IndirectRateTableElement GetElement(EntityId indirectPool)
        {
            // Returns null instead of throwing when the pool has no element in this table.
            if (elements.TryGetValue(indirectPool, out var element))
                return element;

            return null;
        }

        /// <summary>
        /// Unlike Sync, this touches only the elements and does not accept null, because
        /// ToDictionary throws ArgumentNullException on a null source.
        /// </summary>
        public void Load(IEnumerable<IndirectRateTableElement> elements)
        {
            this.elements = elements.ToDictionary(e => new EntityId(e.IndirectPool.Id.Value));
        }

        public IndirectRateTableSnapshot GetSnapshot()
        {
            var snapshot = new IndirectRateTableSnapshot();
            snapshot.Id = id.Value;
            snapshot.ProposalId = proposal.Value;
            snapshot.Name = Name.Value;
            // A missing description is written as null instead of failing.
            snapshot.Description = description?.Value;
            snapshot.AlgorithmData = algorithmData;
            snapshot.TotalPriceElementName = totalPriceElementName;
            snapshot.Timescale = timescale.Value;
            snapshot.AssetTable = assetTable.Value;
            snapshot.IsOverride = isOverride;
            // Each element builds its own snapshot, and the result is materialized into a list so
            // the snapshot does not depend on later changes to the dictionary.
            snapshot.Elements = elements.Values.Select(e => e.GetSnapshot()).ToList();

            return snapshot;
        }

        public static class Factory
        {
            public static IndirectRateTable Create(EntityId id, StandardName name, StandardText description,
                string algorithm, string totalPriceElementName, StandardName timescale, OptionalName assetTable, bool isOverride)
            {
                return new IndirectRateTable(id, name, description, algorithm, totalPriceElementName, timescale, assetTable, isOverride);
            }

            /// <summary>
            /// Rebuilds each element from its pool and rate snapshots, constructs the table with
            /// the snapshot's id and settings, then loads the elements and assigns the proposal.
            /// </summary>
            public static IndirectRateTable CreateFrom(IndirectRateTableSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                var elements = new List<IndirectRateTableElement>();

                foreach (var e in snapshot.Elements)
                {
                    var pool = IndirectPoolInfo.CreateFrom(e.IndirectPool);
                    var rates = e.RatesInfo.Select(i => IndirectRateInfo.Factory.CreateFrom(i)).ToList();

                    elements.Add(new IndirectRateTableElement(pool, rates));
                }

                var indirectOverheadTable = new IndirectRateTable(new EntityId(snapshot.Id), snapshot.Name, snapshot.Description,
                    snapshot.AlgorithmData, snapshot.TotalPriceElementName, snapshot.Timescale, snapshot.AssetTable, snapshot.IsOverride);

                indirectOverheadTable.Load(elements);
                indirectOverheadTable.AssignTo(snapshot.ProposalId);

                return indirectOverheadTable;
            }

            /// <summary>
            /// Copies the table into the proposal the relocator maps the source proposal to, giving
            /// both the table and each pool reference their ids in the target.
            /// </summary>
            public static IndirectRateTable CopyFrom(IndirectRateTable source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));
                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                // Maps the source table's proposal id to the target proposal id.
                var proposalId = relocator.Resolve(source.Proposal.Value);

                // A relocator that maps the proposal onto itself would yield a second table in the
                // same proposal, so this case is rejected.
                if (source.Proposal == proposalId)
                    throw new InvalidOperationException("Cannot copy Indirect Rate Table to same proposal.");

                // The new table id comes from relocating the source id; the name and all other
                // settings are carried over unchanged.
                var indirectOverheadTable = new IndirectRateTable(new EntityId(
                    relocator.SourceData.IndirectRateTable.Relocate(source.Id.Value)), source.Name,
                    source.Description, source.AlgorithmData, source.TotalPriceElementName,
                    source.Timescale, source.AssetTable, source.IsOverride);

                // Each pool id is resolved into the target and keeps its Conflicted flag, while
                // the rates sequence is handed over as is, not rebuilt; the Select runs lazily,
                // when Load enumerates it.
                var elements = source.GetElements().Select(e =>
                    new IndirectRateTableElement(
                        IndirectPoolInfo.Create(relocator.SourceData.IndirectPools.Resolve(e.IndirectPool.Id.Value),
                            e.IndirectPool.Conflicted), e.GetRatesInfo()));

                indirectOverheadTable.Load(elements);
                indirectOverheadTable.AssignTo(proposalId);

                return indirectOverheadTable;
            }
        }
    }

    /// <summary>
    /// Value object that pairs one indirect pool with its rate entries; its equality comes from the
    /// attributes listed below.
    /// </summary>
    public sealed class IndirectRateTableElement : ValueObject<IndirectRateTableElement>
    {
        private IndirectPoolInfo indirectPool;
        private IEnumerable<IndirectRateInfo> ratesInfo;

        public IndirectRateTableElement(IndirectPoolInfo indirectPool, IEnumerable<IndirectRateInfo> ratesInfo)
        {
            this.indirectPool = indirectPool ?? throw new ArgumentNullException(nameof(indirectPool));
            this.ratesInfo = ratesInfo;
        }

        public IndirectPoolInfo IndirectPool => indirectPool;

        public IEnumerable<IndirectRateInfo> GetRatesInfo() => ratesInfo;

        /// <summary>
        /// Returns a new element for the same pool with the given rates and leaves this one
        /// unchanged.
        /// </summary>
        public IndirectRateTableElement Sync(IEnumerable<IndirectRateInfo> ratesInfo)
        {
            return new IndirectRateTableElement(indirectPool, ratesInfo);
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object> { indirectPool, indirectPool, ratesInfo };
        }

        public IndirectRateTableSnapshot.IndirectRateTableElementSnapshot GetSnapshot()
        {
            return new IndirectRateTableSnapshot.IndirectRateTableElementSnapshot
            {
                IndirectPool = indirectPool.GetSnapshot(),
                RatesInfo = ratesInfo.Select(ri => ri.GetSnapshot()).ToList()
            };
        }
    }

    public sealed class IndirectRateTableNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public IndirectRateTableNotFoundException(EntityId id) : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public IndirectRateTableNotFoundException(StandardName name) : base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }
        public StandardName Name { get; private set; }

        protected override string GetMessage()
        {
            // Prefers the name; an exception built from an id has a null Name, so the message
            // falls back to the id value.
            return $"Indirect Rate Table '{Name?.Value ?? Id.Value.ToString()}' not found";
        }
    }
}
