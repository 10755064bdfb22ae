/*
 * Keeps a proposal's rate bands in two sets keyed by id, active and conflicted, and reconciles
 * them against incoming sync data. Sync refreshes active bands whose names match the source and
 * moves a conflicted band back to active when the source names it again. It adds bands it has not
 * seen, then moves every active band the source no longer names into the conflicted set. Import
 * only adds bands, and Sync records a domain event when any conflicts remain afterwards. The
 * nested factory builds a library new, from a snapshot, or as a relocated copy for another
 * proposal, and GetSnapshot turns the state back into a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class RateBandLibrary : AggregateRoot
    {
        private RateBandLibrary(EntityId id, EntityId proposal)
            : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

            rateBands = new Dictionary<EntityId, RateBand>();
            conflictedRateBands = new Dictionary<EntityId, RateBand>();
        }

        public EntityId Proposal => this.proposal;

        private EntityId proposal;
        private IDictionary<EntityId, RateBand> rateBands, conflictedRateBands;

        #region Synchorinzation

        public DateTime? LastSync => this.lastSync;
        /// <summary>
        /// Calling with no argument, or with default(DateTime), stores the current UTC time; any
        /// other value is stored as given.
        /// </summary>
        public void UpdateSync(DateTime sync = default) => this.lastSync = sync == default ? DateTime.UtcNow : sync;

        /// <summary>
        /// Extends the base change hook so that each time it runs, lastSync is also reset to the
        /// current UTC time.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            this.UpdateSync();
        }
        private DateTime? lastSync;

        #endregion

        #region Information

        /// <summary>
        /// Active bands are searched first, so a name found in both sets reports the active band
        /// with the conflicted flag false; a name found in neither returns RateBandInfo.Empty.
        /// </summary>
        public RateBandInfo GetRateBandInfo(StandardName name)
        {
            var rb = this.GetRateBandBy(name);
            if (rb != null) return RateBandInfo.Create(rb.Id.Value, rb.InputType, false);

            rb = this.GetConflictedRateBandBy(name);
            if (rb != null) return RateBandInfo.Create(rb.Id.Value, rb.InputType, true);

            return RateBandInfo.Empty;
        }

        #endregion

        #region Rate Bands

        public bool HasRateBands => this.rateBands.Count > 0;
        public IEnumerable<RateBand> GetRateBands() => this.rateBands.Values;
        public RateBand GetRateBandBy(EntityId id) => this.rateBands.TryGetValue(id, out var data) ? data : null;
        /// <summary>
        /// Names are compared case-insensitively under the invariant culture, so "Labour" and
        /// "LABOUR" match; if several bands match, the first one enumerated wins.
        /// </summary>
        public RateBand GetRateBandBy(StandardName name) =>
            this.rateBands.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));

        #endregion

        #region Conflicted Rate Bands

        public bool HasConflictedRateBands => this.conflictedRateBands.Count > 0;
        public IEnumerable<RateBand> GetConflictedRateBands() => this.conflictedRateBands.Values;
        public RateBand GetConflictedRateBandBy(EntityId id) =>
            this.conflictedRateBands.TryGetValue(id, out var data) ? data : null;
        public RateBand GetConflictedRateBandBy(StandardName name) =>
            this.conflictedRateBands.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        /// <summary>
        /// Dictionary.Add throws if a band with the same id is already in the conflicted set.
        /// </summary>
        public void AddConflictedRateBand(RateBand data) => this.conflictedRateBands.Add(data.Id, data);
        /// <summary>
        /// Ids that are not present are skipped without error.
        /// </summary>
        public void RemoveConflictedRateBands(IEnumerable<EntityId> unusedIds)
        {
            foreach (var id in unusedIds)
                this.conflictedRateBands.Remove(id);
        }

        #endregion

        public void Sync(IEnumerable<RateBandElementSyncDTO> sourceData)
        {
            // A null source counts as empty, which then moves every active band into the
            // conflicted set.
            sourceData = sourceData ?? Enumerable.Empty<RateBandElementSyncDTO>();
            foreach (var rbInfo in sourceData)
            {
                var rb = this.GetRateBandBy(rbInfo.RateBand);
                if (rb != null)
                {
                    rb.Sync(rbInfo.Description, rbInfo.RateType);
                    continue;
                }

                var crb = this.GetConflictedRateBandBy(rbInfo.RateBand);
                if (crb != null)
                {
                    // The band keeps its old id but is rebuilt from the incoming description and
                    // rate type before it leaves the conflicted set.
                    this.rateBands.Add(crb.Id, RateBand.Factory.Create(crb.Id, rbInfo.RateBand, rbInfo.Description, rbInfo.RateType));
                    this.conflictedRateBands.Remove(crb.Id);
                    continue;
                }

                // A name found in neither set becomes a new band with a fresh id.
                rb = RateBand.Factory.Create(EntityId.NextId(), rbInfo.RateBand, rbInfo.Description, rbInfo.RateType);
                this.rateBands.Add(rb.Id, rb);
            }

            // This runs after the first loop, so bands just added or moved back are named by the
            // source and stay active; e.g. active {A, B} and source {A, C} leave A updated, C
            // added and B conflicted.
            foreach (var data in GetNewConflictedData(sourceData))
            {
                this.conflictedRateBands.Add(data.Id, data);
                this.rateBands.Remove(data.Id);
            }

            this.RaiseOnChanged();

            // The event fires whenever any conflicted band exists, including ones left over from
            // earlier syncs.
            if (this.HasConflictedRateBands)
                this.Record(new RateBandLibraryWithConflictedSynced(this));
        }

        /// <summary>
        /// The source sequence is enumerated once for each active band.
        /// </summary>
        private List<RateBand> GetNewConflictedData(IEnumerable<RateBandElementSyncDTO> sourceData)
        {
            var data = new List<RateBand>();
            foreach (var rateBand in this.rateBands.Values)
            {
                // Matches names ignoring case, the same way the lookups in the first loop do.
                if (!sourceData.Any(d => string.Equals(d.RateBand, rateBand.Name, StringComparison.InvariantCultureIgnoreCase))) data.Add(rateBand);
            }
            return data;
        }

        #region Import

        public void Import(IEnumerable<RateBandElementSyncDTO> sourceData)
        {
            // Null or empty input raises no change. Count() enumerates the source once before the
            // loop does.
            if (sourceData == null || sourceData.Count() == 0) return;
            foreach (var rbInfo in sourceData)
            {
                // Each entry gets a new id with no name check, so importing a name already present
                // adds a second band with that name.
                var rb = RateBand.Factory.Create(EntityId.NextId(), rbInfo.RateBand, rbInfo.Description, rbInfo.RateType);
                this.rateBands.Add(rb.Id, rb);
            }

            this.RaiseOnChanged();
        }

        #endregion

        #region Factory

        public static class Factory
        {
            public static RateBandLibrary Create(EntityId id, EntityId proposal) => new RateBandLibrary(id, proposal);

            public static RateBandLibrary CreateFrom(RateBandLibrarySnapshot snapshot)
            {
                if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));

                // These initializers replace the empty dictionaries made by the constructor;
                // ToDictionary throws if the snapshot holds two bands with the same id.
                return new RateBandLibrary((EntityId)snapshot.Id, (EntityId)snapshot.ProposalId)
                {
                    rateBands = snapshot.RateBands.Select(e => RateBand.Factory.CreateFrom(e)).ToDictionary(e => e.Id),
                    conflictedRateBands = snapshot.ConflictedRateBands.Select(e => RateBand.Factory.CreateFrom(e)).ToDictionary(e => e.Id),
                    lastSync = snapshot.LastSync
                };
            }

            public static RateBandLibrary CopyFrom(RateBandLibrary source, ProposalRelocator relocator)
            {
                if (source == null) throw new ArgumentNullException(nameof(source));
                if (relocator == null) throw new ArgumentNullException(nameof(relocator));

                var proposalId = relocator.Resolve(source.Proposal.Value);
                // The relocator must map the source proposal to a different one; a copy into the
                // same proposal is refused.
                if (source.Proposal.Value == proposalId) throw new InvalidOperationException("Cannot copy Rate Band Library Data to same proposal.");

                // The library id is mapped through the relocator's rate band mapping, each band is
                // copied through the relocator, and lastSync is kept.
                return new RateBandLibrary(new EntityId(relocator.SourceData.RateBands.Relocate(source.Id.Value)), (EntityId)proposalId)
                {
                    rateBands = source.GetRateBands().Select(e => RateBand.Factory.CopyFrom(e, relocator)).ToDictionary(e => e.Id),
                    conflictedRateBands = source.GetConflictedRateBands().Select(e => RateBand.Factory.CopyFrom(e, relocator)).ToDictionary(e => e.Id),
                    lastSync = source.LastSync
                };
            }
        }
        #endregion

        #region SnapShot
        /// <summary>
        /// Both lists follow the dictionaries' enumeration order, with no sorting.
        /// </summary>
        public RateBandLibrarySnapshot GetSnapshot() => new RateBandLibrarySnapshot
        {
            Id = this.id.Value,
            ProposalId = this.proposal.Value,
            LastSync = this.lastSync,
            RateBands = this.rateBands.Values.Select(r => r.GetSnapshot()).ToList(),
            ConflictedRateBands = this.conflictedRateBands.Values.Select(r => r.GetSnapshot()).ToList()
        };
        #endregion
    }

    public sealed class RateBandLibraryDataNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        /// <summary>
        /// A null id throws at construction, so GetMessage can always read Id.Value.
        /// </summary>
        public RateBandLibraryDataNotFoundException(EntityId id) : base()
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Rate Band Library Data '{Id.Value}' not found.";
        }
    }
}
