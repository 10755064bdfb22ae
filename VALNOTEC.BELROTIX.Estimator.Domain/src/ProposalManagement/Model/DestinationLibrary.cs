/*
 * Keeps, for one proposal, a library of destinations split into two dictionaries keyed by Id:
 * active ones and conflicted ones. Sync matches incoming travel entries by name, ignoring case; it
 * updates, restores or adds destinations, then moves active ones with no matching name into the
 * conflicted set. Import appends entries without any matching. Snapshots and the nested factory
 * rebuild a library or copy it to another proposal through a relocator. The OnChanged override
 * stamps lastSync on each change notification.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using DomainEvents;
    using System.Collections;

    public sealed class DestinationLibrary : AggregateRoot
    {
        private EntityId proposal;
        /// <summary>
        /// Active destinations. Sync keeps an Id out of both maps at once by removing it from one
        /// map whenever it adds it to the other.
        /// </summary>
        private IDictionary<EntityId, Destination> destinations;
        /// <summary>
        /// Destinations whose names were missing from the latest sync source. They stay here until
        /// a later sync restores them or RemoveConflictedDestinations drops them.
        /// </summary>
        private IDictionary<EntityId, Destination> conflictedDestinations;
        /// <summary>
        /// Null until UpdateSync runs or a snapshot or copy carries a value.
        /// </summary>
        private DateTime? lastSync;

        private DestinationLibrary(EntityId id, EntityId proposal) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

            this.destinations = new Dictionary<EntityId, Destination>();
            this.conflictedDestinations = new Dictionary<EntityId, Destination>();
        }

        public EntityId Proposal => this.proposal;

        public DateTime? LastSync => this.lastSync;

        /// <summary>
        /// A default argument (DateTime.MinValue) means "now" in UTC. An explicit MinValue is
        /// therefore also replaced by the current time.
        /// </summary>
        public void UpdateSync(DateTime sync = default)
        {
            this.lastSync = sync == default ? DateTime.UtcNow : sync;
        }

        protected override void OnChanged()
        {
            base.OnChanged();

            // Each change notification overwrites lastSync with the current UTC time, so an
            // earlier explicit value does not survive the next change.
            this.UpdateSync();
        }

        /// <summary>
        /// The active set is checked first, so a name found in both maps reports false. The flag is
        /// true only when the name exists only among conflicted destinations, and Empty means
        /// neither map has it.
        /// </summary>
        public DestinationInfo GetDestinationInfo(StandardName name)
        {
            var data = GetDestinationBy(name);
            if (data != null)
                return DestinationInfo.Create(data.Id, false);

            data = GetConflictedDestinationBy(name);
            if (data != null)
                return DestinationInfo.Create(data.Id, true);

            return DestinationInfo.Empty;
        }

        public bool HasDestinations => this.destinations.Count > 0;

        public IEnumerable<Destination> GetDestinations() => this.destinations.Values;

        public Destination GetDestinationBy(EntityId id)
        {
            // A missing id gives null rather than throwing.
            this.destinations.TryGetValue(id, out Destination data);

            return data;
        }

        public Destination GetDestinationBy(StandardName name)
        {
            // The scan is linear, and a missing name returns null. If two destinations share a
            // name ignoring case, the first in dictionary order wins.
            return this.destinations.Values
                .FirstOrDefault(e => String.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool HasConflictedDestinations => this.conflictedDestinations.Count > 0;

        public IEnumerable<Destination> GetConflictedDestinations() => this.conflictedDestinations.Values;

        public Destination GetConflictedDestinationBy(EntityId id)
        {
            this.conflictedDestinations.TryGetValue(id, out Destination data);

            return data;
        }

        public Destination GetConflictedDestinationBy(StandardName name)
        {
            return this.conflictedDestinations.Values
                .FirstOrDefault(e => String.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Dictionary.Add throws on an Id that is already present. This method does not check the
        /// active map.
        /// </summary>
        public void AddConflictedDestination(Destination data)
        {
            this.conflictedDestinations.Add(data.Id, data);
        }

        public void RemoveConflictedDestinations(IEnumerable<EntityId> unusedIds)
        {
            // Ids that are not present are skipped, because Remove just returns false.
            foreach (EntityId id in unusedIds)
            {
                this.conflictedDestinations.Remove(id);
            }
        }

        /// <summary>
        /// Example: active {A, B}, conflicted {C}, source names "a", "c", "d". A is synced, C comes
        /// back as active under its old Id, and D gets a new Id. B has no source name, so it moves
        /// to conflicted. Result: active {A, C, D}, conflicted {B}.
        /// </summary>
        public void Sync(IEnumerable<TravelRateElementSyncDTO> sourceData)
        {
            // A null source acts as empty, so the second loop moves every active destination to
            // conflicted.
            sourceData = sourceData ?? Enumerable.Empty<TravelRateElementSyncDTO>();

            foreach (var sync in sourceData)
            {
                var destination = GetDestinationBy(sync.TravelName);

                if (destination != null)
                {
                    destination.Sync(sync.TravelDescription);
                    // A repeated name in the source finds the destination added or synced earlier
                    // and syncs it again, instead of adding a duplicate.
                    continue;
                }

                var conflictedDestination = GetConflictedDestinationBy(sync.TravelName);
                if (conflictedDestination != null)
                {
                    // The restored destination is rebuilt with the conflicted one's Id but the
                    // source's name and description.
                    this.destinations.Add(conflictedDestination.Id, Destination.Factory.Create(conflictedDestination.Id, sync.TravelName, sync.TravelDescription));
                    this.conflictedDestinations.Remove(conflictedDestination.Id);
                    continue;
                }

                var newDestination = Destination.Factory.Create(EntityId.NextId(), sync.TravelName, sync.TravelDescription);
                this.destinations.Add(newDestination.Id, newDestination);
            }

            // Runs only after every source entry is applied, so destinations added or restored
            // above are checked too. A destination counts as conflicted when no source entry has
            // the same name, ignoring case as the lookups above do.
            foreach (var conflictedDestination in GetNewConflictedData(sourceData))
            {
                this.conflictedDestinations.Add(conflictedDestination.Id, conflictedDestination);
                this.destinations.Remove(conflictedDestination.Id);
            }

            // This is raised even when the source changed nothing.
            this.RaiseOnChanged();

            // The event is recorded whenever any conflicted destinations exist after the sync,
            // including ones left over from earlier syncs.
            if (HasConflictedDestinations)
            {
                base.Record(new DestinationLibraryWithConflictedSynced(this));
            }
        }

        /// <summary>
        /// The result is collected into a list first because the caller changes the active
        /// dictionary, and changing it while enumerating it would throw.
        /// </summary>
        private List<Destination> GetNewConflictedData(IEnumerable<TravelRateElementSyncDTO> sourceData)
        {
            var conflictedDataSyncs = new List<Destination>();

            foreach (var destination in this.destinations.Values)
            {
                // The source is scanned once per active destination, so the cost grows with the
                // product of both counts.
                var notMatch = !sourceData.Any(d => string.Equals(d.TravelName, destination.Name, StringComparison.InvariantCultureIgnoreCase));
                if (notMatch)
                {
                    conflictedDataSyncs.Add(destination);
                }
            }

            return conflictedDataSyncs;
        }

        /// <summary>
        /// Null or empty input returns without raising a change. Each entry gets a new Id with no
        /// name matching, so names already present, or repeated in the source, become separate
        /// destinations.
        /// </summary>
        public void Import(IEnumerable<TravelRateElementSyncDTO> sourceData)
        {
            if (sourceData == null || sourceData.Count() == 0)
                return;

            foreach (var sync in sourceData)
            {
                var destination = Destination.Factory.Create(EntityId.NextId(), sync.TravelName, sync.TravelDescription);
                this.destinations.Add(destination.Id, destination);
            }

            this.RaiseOnChanged();
        }

        public DestinationLibrarySnapshot GetSnapshot()
        {
            // The snapshot stores the active and conflicted sets as separate lists.
            return new DestinationLibrarySnapshot
            {
                Id = this.id.Value,
                ProposalId = this.proposal.Value,
                LastSync = this.lastSync,
                Destinations = this.destinations.Values.Select(r => r.GetSnapshot()).ToList(),
                ConflictedDestinations = this.conflictedDestinations.Values.Select(r => r.GetSnapshot()).ToList()
            };
        }

        public static class Factory
        {
            public static DestinationLibrary Create(EntityId id, EntityId proposal)
            {
                return new DestinationLibrary(id, proposal);
            }

            public static DestinationLibrary CreateFrom(DestinationLibrarySnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                // ToDictionary throws if a snapshot list holds the same destination Id twice.
                return new DestinationLibrary((EntityId)snapshot.Id, (EntityId)snapshot.ProposalId)
                {
                    destinations = snapshot.Destinations.Select(d => Destination.Factory.CreateFrom(d)).ToDictionary(d => d.Id),
                    conflictedDestinations = snapshot.ConflictedDestinations.Select(d => Destination.Factory.CreateFrom(d)).ToDictionary(d => d.Id),
                    lastSync = snapshot.LastSync
                };
            }

            public static DestinationLibrary CopyFrom(DestinationLibrary source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));

                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                // The relocator maps the source proposal to the target one. A copy that resolves
                // to the same proposal is rejected.
                var proposalId = relocator.Resolve(source.Proposal.Value);
                if ((Guid)source.Proposal == proposalId)
                    throw new InvalidOperationException("Cannot copy Destination Library Data to same proposal.");

                // The library Id and each destination are also mapped through the relocator, so
                // the dictionaries are keyed by the copied destinations' Ids. lastSync is carried
                // over unchanged.
                return new DestinationLibrary(new EntityId(relocator.SourceData.Destinations.Relocate(source.Id.Value)), (EntityId)proposalId)
                {
                    destinations = source.GetDestinations().Select(d => Destination.Factory.CopyFrom(d, relocator)).ToDictionary(d => d.Id),
                    conflictedDestinations = source.GetConflictedDestinations().Select(d => Destination.Factory.CopyFrom(d, relocator)).ToDictionary(d => d.Id),
                    lastSync = source.LastSync,
                };
            }
        }
    }

    /// <summary>
    /// Carries the Id of the library data that was not found and puts it in the message. A null Id
    /// throws at construction.
    /// </summary>
    public sealed class DestinationLibraryDataNotFoundException : EstimatorException
    {
        public DestinationLibraryDataNotFoundException(EntityId id) : base()
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() => $"Destination Library Data '{this.Id.Value}' not found.";
    }
}
