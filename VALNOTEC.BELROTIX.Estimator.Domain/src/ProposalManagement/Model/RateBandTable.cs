/*
 * Models a proposal's rate band table as an entity with a description, an override flag and one
 * element per rate band, where each element holds a band type and a single rate entry. Elements
 * sit in a dictionary keyed by an EntityId rebuilt from the rate band's Id value, and Sync and
 * Load replace them all at once. Sync also raises the base change notification, which Load does
 * not. The Factory creates a table new, from a snapshot, or as a copy into another proposal
 * through a ProposalRelocator, and the last two call Load and then AssignTo.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class RateBandTable : DataBaseEntity
    {
        /// <summary>
        /// Stays null until AssignTo runs, and GetSnapshot reads proposal.Value, so a table made by
        /// Factory.Create must be assigned before it is snapshotted.
        /// </summary>
        private EntityId proposal;
        private StandardText description;
        private bool isOverride;
        /// <summary>
        /// Keyed by the rate band id of each element, so a band appears at most once.
        /// </summary>
        private IDictionary<EntityId, RateBandTableElement> elements;

        private RateBandTable(EntityId id, StandardName name, StandardText description, bool isOverride)
            : base(id, name)
        {
            this.description = description;
            this.isOverride = isOverride;
            elements = new Dictionary<EntityId, RateBandTableElement>();
        }

        public EntityId Proposal => proposal;

        public StandardText Description => description;

        public bool IsOverride => isOverride;

        public void AssignTo(EntityId proposal)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
        }

        /// <summary>
        /// Renames through the base Update, overwrites the description and flag, and rebuilds the
        /// elements.
        /// </summary>
        public void Sync(StandardName name, StandardText description, bool isOverride, IEnumerable<RateBandTableElement> elements)
        {
            Update(name);

            this.description = description;
            this.isOverride = isOverride;

            // A null sequence becomes an empty table.
            elements = elements ?? new List<RateBandTableElement>();
            // ToDictionary throws ArgumentException when two elements share a rate band id.
            this.elements = elements.ToDictionary(e => new EntityId(e.RateBand.Id.Value));
            // Raised only after every field and the element set have been replaced, so listeners
            // see the finished state.
            base.RaiseOnChanged();
        }

        public IEnumerable<RateBandTableElement> GetElements()
        {
            // Returns a view of the current dictionary; after Sync or Load a view taken earlier
            // still shows the old elements.
            return elements.Values;
        }

        public RateBandTableElement GetElement(EntityId rateBand)
        {
            // Returns null rather than throwing when the band has no element.
            if (elements.TryGetValue(rateBand, out var element))
                return element;

            return null;
        }

        /// <summary>
        /// Replaces the elements without raising the change notification and without accepting
        /// null.
        /// </summary>
        public void Load(IEnumerable<RateBandTableElement> elements)
        {
            this.elements = elements.ToDictionary(e => new EntityId(e.RateBand.Id.Value));
        }

        public RateBandTableSnapshot GetSnapshot()
        {
            var snapshot = new RateBandTableSnapshot();
            snapshot.Id = id.Value;
            snapshot.ProposalId = proposal.Value;
            snapshot.Name = Name.Value;
            // A missing description is written as null.
            snapshot.Description = description?.Value;
            snapshot.IsOverride = isOverride;
            snapshot.Elements = elements.Values.Select(e => e.GetSnapshot()).ToList();

            return snapshot;
        }

        public static class Factory
        {
            public static RateBandTable Create(EntityId id, StandardName name, StandardText description, bool isOverride)
            {
                return new RateBandTable(id, name, description, isOverride);
            }

            public static RateBandTable CreateFrom(RateBandTableSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                // This Select is lazy and only runs when Load calls ToDictionary on it.
                var elements = snapshot.Elements.Select(e =>
                    new RateBandTableElement(RateBandInfo.CreateFrom(e.RateBand), e.BandType, RateInfo.Factory.CreateFrom(e.RateInfo)));

                var rateBandTable = new RateBandTable(new EntityId(snapshot.Id), snapshot.Name, snapshot.Description, snapshot.IsOverride);

                rateBandTable.Load(elements);
                rateBandTable.AssignTo(snapshot.ProposalId);

                return rateBandTable;
            }

            public static RateBandTable CopyFrom(RateBandTable source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));
                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));
                var proposalId = relocator.Resolve(source.Proposal.Value);

                // The relocator mapped the proposal onto itself, so a copy here would duplicate
                // the table in its own proposal.
                if (source.Proposal == proposalId)
                    throw new InvalidOperationException("Cannot copy Rate Band Table to same proposal.");

                // The table gets the relocated id, while the name, description and override flag
                // are copied unchanged.
                var rateBandTable = new RateBandTable(new EntityId(relocator.SourceData.RateBandTable.Relocate(source.Id.Value)),
                    source.Name, source.Description, source.IsOverride);

                // Only the rate band id is resolved into the target; its input type and Conflicted
                // flag, the band type and the rate entry are reused as they are.
                var elements = source.GetElements().Select(e =>
                    new RateBandTableElement(
                        RateBandInfo.Create(relocator.SourceData.RateBands.Resolve(e.RateBand.Id.Value), (string)e.RateBand.InputType, e.RateBand.Conflicted), e.BandType, e.RatesInfo));

                rateBandTable.Load(elements);
                rateBandTable.AssignTo(proposalId);

                return rateBandTable;
            }
        }
    }

    /// <summary>
    /// Value object for one rate band's band type and rate, compared by the three attributes listed
    /// below.
    /// </summary>
    public sealed class RateBandTableElement : ValueObject<RateBandTableElement>
    {
        private RateBandInfo rateBand;
        private StandardName bandType;
        private RateInfo ratesInfo;

        public RateBandTableElement(RateBandInfo rateBand, StandardName bandType, RateInfo ratesInfo)
        {
            this.rateBand = rateBand ?? throw new ArgumentNullException(nameof(rateBand));
            this.bandType = bandType;
            this.ratesInfo = ratesInfo;
        }

        public RateBandInfo RateBand => rateBand;

        public StandardName BandType => bandType;

        public RateInfo RatesInfo => ratesInfo;

        /// <summary>
        /// Returns a new element for the same rate band and leaves this one unchanged.
        /// </summary>
        public RateBandTableElement Sync(StandardName bandType, RateInfo ratesInfo)
        {
            return new RateBandTableElement(rateBand, bandType, ratesInfo);
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object> { rateBand, bandType, ratesInfo };
        }

        /// <summary>
        /// Reads bandType.Value and the rate's snapshot directly, so both must be set when this is
        /// called.
        /// </summary>
        public RateBandTableSnapshot.RateBandTableElementSnapshot GetSnapshot()
        {
            return new RateBandTableSnapshot.RateBandTableElementSnapshot
            {
                RateBand = rateBand.GetSnapshot(),
                BandType = bandType.Value,
                RateInfo = ratesInfo.GetSnapshot()
            };
        }
    }

    public sealed class RateBandTableNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public RateBandTableNotFoundException(EntityId id) : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public RateBandTableNotFoundException(StandardName name) : base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }
        public StandardName Name { get; private set; }

        protected override string GetMessage()
        {
            // Shows the name when the exception was built from one, and otherwise falls back to
            // the id value.
            return $"Rate Band Table '{Name?.Value ?? Id.Value.ToString()}' not found";
        }
    }
}
