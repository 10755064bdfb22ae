/*
 * Keeps a proposal's curves in two id-keyed sets, active and conflicted, and aligns them with an
 * external source list. Sync matches each entry by case-insensitive name plus type: it updates a
 * match, revives a conflicted curve under its old id, or adds a new curve. It then moves active
 * curves whose name is absent from the source into the conflicted set. Import only appends,
 * snapshots round-trip the state, and CopyFrom clones it onto another proposal.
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
    public sealed class CurveLibrary : AggregateRoot
    {
        #region [ Fields ]

        private readonly EntityId proposal;

        /// <summary>
        /// Active curves keyed by their own id; Sync and Import add entries here.
        /// </summary>
        private IDictionary<EntityId, Curve> curves;
        /// <summary>
        /// Curves that a sync source stopped listing; Sync moves entries between this set and
        /// curves by id.
        /// </summary>
        private IDictionary<EntityId, Curve> conflictedCurves;

        /// <summary>
        /// Null on a new library until a change or an UpdateSync call stamps it.
        /// </summary>
        private DateTime? lastSync;

        #endregion

        #region [ Ctor ]

        /// <summary>
        /// Private, so instances come only from Factory; the empty dictionaries are replaced there
        /// when restoring or copying.
        /// </summary>
        private CurveLibrary(EntityId id, EntityId proposal) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

            curves = new Dictionary<EntityId, Curve>();
            conflictedCurves = new Dictionary<EntityId, Curve>();
        }

        #endregion

        #region [ Curve Library ]

        public EntityId Proposal => proposal;

        public DateTime? LastSync => lastSync;

        /// <summary>
        /// default(DateTime) is DateTime.MinValue, so omitting the argument, or passing MinValue,
        /// stamps the current UTC time.
        /// </summary>
        public void UpdateSync(DateTime sync = default) =>
            lastSync = (sync == default ? DateTime.UtcNow : sync);

        /// <summary>
        /// Each change notification also refreshes LastSync, after the base handling runs.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            UpdateSync();
        }

        #endregion

        #region [ Curve Info ]

        /// <summary>
        /// Active curves take precedence over conflicted ones with the same key; when neither set
        /// matches, CurveInfo.Empty is returned rather than null.
        /// </summary>
        public CurveInfo GetCurveInfoBy(CurveKey key)
        {
            var curve = GetCurveBy(key);

            if (curve != null)
                return CurveInfo.Create(curve.Id, conflicted: false);

            curve = GetConflictedCurveBy(key);

            if (curve != null)
                return CurveInfo.Create(curve.Id, conflicted: true);

            return CurveInfo.Empty;
        }

        #endregion

        #region [ Curves ]

        public bool HasCurves => curves.Count > 0;

        public IEnumerable<Curve> GetCurves() => curves.Values;

        public Curve GetCurveBy(EntityId id)
        {
            if (!curves.TryGetValue(id, out Curve curve))
                return null;

            return curve;
        }

        /// <summary>
        /// Linear scan that compares names ignoring case (invariant culture) and types exactly, so
        /// 'Alpha' and 'ALPHA' of one type match; returns null when nothing matches.
        /// </summary>
        public Curve GetCurveBy(CurveKey key) =>
            curves.Values.FirstOrDefault(e =>
                string.Equals(e.Name, key.Name, StringComparison.InvariantCultureIgnoreCase) &&
                e.Type == key.Type);

        #endregion

        #region [ Conflicted Curves ]

        public bool HasConflictedCurves => conflictedCurves.Count > 0;

        public IEnumerable<Curve> GetConflictedCurves() => conflictedCurves.Values;

        public Curve GetConflictedCurveBy(EntityId id)
        {
            if (!conflictedCurves.TryGetValue(id, out Curve curve))
                return null;

            return curve;
        }

        public Curve GetConflictedCurveBy(CurveKey key) =>
            conflictedCurves.Values.FirstOrDefault(e =>
                string.Equals(e.Name, key.Name, StringComparison.InvariantCultureIgnoreCase) &&
                e.Type == key.Type);

        /// <summary>
        /// Ids missing from the conflicted set are skipped, since Dictionary.Remove just returns
        /// false.
        /// </summary>
        public void RemoveConflictedCurves(IEnumerable<EntityId> unusedIds)
        {
            foreach (var unusedId in unusedIds)
                conflictedCurves.Remove(unusedId);
        }

        #endregion

        #region [ Sync ]

        /// <summary>
        /// Example: the active set holds 'A' and 'B', and the source lists 'a' and 'C' with
        /// matching types. 'A' takes the new description and weights, 'C' is added with a fresh id,
        /// and 'B' becomes conflicted.
        /// </summary>
        public void Sync(IEnumerable<CurveSyncDTO> sourceData)
        {
            // A null source counts as empty, which sends every active curve to the conflicted set.
            sourceData = sourceData ?? Enumerable.Empty<CurveSyncDTO>();

            foreach (var course in sourceData)
            {
                var curve = GetCurveBy(new CurveKey(course.Name, course.Type));

                if (curve != null)
                    curve.Sync(course.Description, course.Weights);

                else
                {
                    var conflict = GetConflictedCurveBy(new CurveKey(course.Name, course.Type));

                    if (conflict != null)
                    {
                        // A reappearing conflicted curve is rebuilt from the source data but keeps
                        // its old id.
                        curves.Add(conflict.Id, Curve.Factory.Create(conflict.Id,
                            course.Name, course.Description, course.Type, course.Weights));
                        conflictedCurves.Remove(conflict.Id);
                    }
                    else
                    {
                        // With no match in either set, the entry becomes a new curve with a fresh
                        // id.
                        var newCurve = Curve.Factory.Create(EntityId.NextId(),
                            course.Name, course.Description, course.Type, course.Weights);

                        curves.Add(newCurve.Id, newCurve);
                    }
                }
            }

            // This runs after the loop, so curves just added are judged against the same source.
            // The match here uses the name only, not the type.
            var newConflictedData = GetNewConflictedData(sourceData);

            // Iterates a separate list, so removing from curves inside the loop is allowed.
            foreach (var newConflict in newConflictedData)
            {
                conflictedCurves.Add(newConflict.Id, newConflict);
                curves.Remove(newConflict.Id);
            }

            RaiseOnChanged();

            // The event is recorded whenever any conflicted curve exists after the sync, including
            // ones left from earlier syncs.
            if (HasConflictedCurves)
                Record(new CurveLibraryWithConflictedSynced(this));
        }

        /// <summary>
        /// Any active curve whose name appears in no source entry, compared case-insensitively,
        /// counts as a new conflict.
        /// </summary>
        private List<Curve> GetNewConflictedData(IEnumerable<CurveSyncDTO> sourceData)
        {
            var newConflicts = new List<Curve>();

            foreach (var curve in curves.Values)
            {
                if (!sourceData.Any(d => string.Equals(d.Name, curve.Name, StringComparison.InvariantCultureIgnoreCase)))
                    newConflicts.Add(curve);
            }

            return newConflicts;
        }

        #endregion

        #region [ Import ]

        /// <summary>
        /// Appends each entry as a new curve with a fresh id, without matching existing names or
        /// touching conflicted curves. Null or empty input returns before any change notification.
        /// </summary>
        public void Import(IEnumerable<CurveSyncDTO> sourceData)
        {
            if (sourceData == null || sourceData.Count() == 0)
                return;

            foreach (var course in sourceData)
            {
                var curve = Curve.Factory.Create(EntityId.NextId(),
                    course.Name, course.Description, course.Type, course.Weights);

                curves.Add(curve.Id, curve);
            }

            RaiseOnChanged();
        }

        #endregion

        #region [ Snapshot ]

        /// <summary>
        /// Both sets become lists of curve snapshots, ordered as the dictionaries enumerate.
        /// </summary>
        public CurveLibrarySnapshot GetSnapshot()
        {
            return new CurveLibrarySnapshot
            {
                Id = Id.Value,
                ProposalId = proposal.Value,
                LastSync = lastSync,

                Curves = curves.Values.Select(r => r.GetSnapshot()).ToList(),
                ConflictedCurves = conflictedCurves.Values.Select(r => r.GetSnapshot()).ToList()
            };
        }

        #endregion

        #region [ Factory ]

        public static class Factory
        {
            public static CurveLibrary Create(EntityId id, EntityId proposal) =>
                new CurveLibrary(id, proposal);

            /// <summary>
            /// ToDictionary throws if two curve snapshots in one list share an id.
            /// </summary>
            public static CurveLibrary CreateFrom(CurveLibrarySnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                return new CurveLibrary(snapshot.Id, snapshot.ProposalId)
                {
                    curves = snapshot.Curves.Select(c => Curve.Factory.CreateFrom(c)).ToDictionary(c => c.Id),
                    conflictedCurves = snapshot.ConflictedCurves.Select(c => Curve.Factory.CreateFrom(c)).ToDictionary(c => c.Id),
                    lastSync = snapshot.LastSync
                };
            }

            /// <summary>
            /// Clones onto the proposal the relocator resolves. The library id and the curve ids
            /// come from the relocator, and LastSync is carried over rather than refreshed.
            /// </summary>
            public static CurveLibrary CopyFrom(CurveLibrary source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));

                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                var proposal = relocator.Resolve(source.Proposal.Value);

                if (source.Proposal == proposal)
                    throw new InvalidOperationException("Cannot copy Curve Library Data to same proposal.");

                return new CurveLibrary(relocator.SourceData.Curves.Relocate(source.Id), proposal)
                {
                    curves = source.GetCurves().Select(c => Curve.Factory.CopyFrom(c, relocator)).ToDictionary(c => c.Id),
                    conflictedCurves = source.GetConflictedCurves().Select(c => Curve.Factory.CopyFrom(c, relocator)).ToDictionary(c => c.Id),
                    lastSync = source.LastSync
                };
            }
        }

        #endregion
    }

    /// <summary>
    /// Lookup key pairing a curve name with its type; value equality uses both.
    /// </summary>
    public sealed class CurveKey : ValueObject<CurveKey>
    {
        public CurveKey(StandardName name, CurveType type)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Type = type;
        }

        public StandardName Name { get; private set; }

        public CurveType Type { get; private set; }

        protected override IEnumerable<object> GetValueObjectAttributes() =>
            new List<object> { Name, Type };
    }
}
