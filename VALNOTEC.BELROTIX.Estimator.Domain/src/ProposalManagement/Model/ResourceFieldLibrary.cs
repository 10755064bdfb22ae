/*
 * Aggregate holding one proposal's resource fields keyed by field id, plus the time of the last
 * sync. Factory builds a library empty, rebuilds one from a snapshot, or copies one into another
 * proposal through a ProposalRelocator that maps the ids. Sync reconciles the fields against
 * incoming DTOs by case-insensitive name: it updates matches, adds new fields and drops absent
 * ones. Import only appends. The OnChanged override refreshes lastSync, and GetSnapshot captures
 * the state in the shape CreateFrom reads back.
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
    public sealed class ResourceFieldLibrary : AggregateRoot<EntityId>
    {
        private EntityId proposal;
        /// <summary>
        /// Keyed by field Id, but Sync and the name lookups match by name, so the dictionary does
        /// not keep names unique.
        /// </summary>
        private IDictionary<EntityId, ResourceField> resourceFields;
        /// <summary>
        /// Stays null until a sync time is set, either from a snapshot, a copy or UpdateSync.
        /// </summary>
        private DateTime? lastSync;

        private ResourceFieldLibrary(EntityId id, EntityId proposal) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.resourceFields = new Dictionary<EntityId, ResourceField>();
        }

        public static class Factory
        {
            public static ResourceFieldLibrary Create(EntityId id, EntityId proposal)
            {
                return new ResourceFieldLibrary(id, proposal);
            }

            public static ResourceFieldLibrary CreateFrom(ResourceFieldLibrarySnapshot snapshot)
            {
                if (snapshot is null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // The initializer replaces the empty dictionary made by the constructor;
                // ToDictionary throws if the snapshot holds two fields with the same id.
                return new ResourceFieldLibrary(snapshot.Id, snapshot.ProposalId)
                {
                    resourceFields = snapshot
                        .ResourceFields
                        .Select(d => ResourceField.Factory.CreateFrom(d))
                        .ToDictionary(d => d.Id),
                    lastSync = snapshot.LastSync
                };
            }

            public static ResourceFieldLibrary CopyFrom(ResourceFieldLibrary source, ProposalRelocator relocator)
            {
                if (source is null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                if (relocator is null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }

                // The relocator maps the source proposal id to the target one; if it maps to
                // itself the copy is refused below.
                Guid newProposalId = relocator.Resolve(source.Proposal.Value);

                if (source.Proposal == newProposalId)
                {
                    throw new InvalidOperationException("Cannot copy Resource Field Definition Library Data to same proposal.");
                }

                // The new library id and every field come from the relocator's mappings, while
                // lastSync is carried over unchanged.
                return new ResourceFieldLibrary(
                    id: relocator.SourceData.ResourceFields.Relocate(source.Id.Value),
                    proposal: newProposalId)
                {
                    resourceFields = source
                        .GetResourceFields()
                        .Select(d => ResourceField.Factory.CopyFrom(d, relocator))
                        .ToDictionary(v => v.Id),
                    lastSync = source.LastSync
                };
            }
        }

        public EntityId Proposal => this.proposal;

        public DateTime? LastSync => this.lastSync;

        /// <summary>
        /// An omitted argument or default(DateTime) stamps the current UTC time; any other value is
        /// stored as given, e.g. a snapshot's time.
        /// </summary>
        public void UpdateSync(DateTime sync = default)
        {
            this.lastSync = sync == default ? DateTime.UtcNow : sync;
        }

        protected override void OnChanged()
        {
            base.OnChanged();

            // Each change notification therefore also moves lastSync to the current UTC time.
            this.UpdateSync();
        }

        public ResourceFieldInfo ResolveResourceFieldInfoBy(StandardName definition, SpecialFieldValueName value)
        {
            // Matches by name ignoring case; with no match the method returns null instead of
            // throwing.
            ResourceField rf = GetResourceFieldBy(definition);

            if (rf is null)
            {
                return null;
            }

            return rf.GetResourceFieldInfo(value);

        }

        public bool HasResourceFields => resourceFields.Count > 0;

        public IEnumerable<ResourceField> GetResourceFields()
        {
            // Returns the dictionary's Values collection itself, not a copy.
            return this.resourceFields.Values;
        }

        public IEnumerable<string> GetResourceFieldNames()
        {
            return this.resourceFields.Values.Select(rf => rf.Name.Value);
        }

        public ResourceField GetResourceFieldBy(EntityId id)
        {
            // An unknown id yields null rather than a KeyNotFoundException.
            if (!resourceFields.TryGetValue(id, out ResourceField item))
            {
                return null;
            }

            return item;
        }

        public ResourceField GetResourceFieldBy(StandardName name)
        {
            // Returns the first case-insensitive name match in dictionary order, or null.
            return this.resourceFields.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public void Update(ResourceField resourceField)
        {
            if (resourceField is null)
            {
                throw new ArgumentNullException(nameof(resourceField));
            }

            // The indexer adds a field with a new id or replaces the one with the same id.
            this.resourceFields[resourceField.Id] = resourceField;
        }

        public void Sync(IEnumerable<ResourceFieldSyncDTO> sourceData)
        {
            // Null or empty input clears every field and still raises a change; Count() enumerates
            // sourceData, which is walked again below.
            if (sourceData is null || sourceData.Count() == 0)
            {
                this.resourceFields.Clear();
                this.RaiseOnChanged();
                return;
            }

            List<ResourceField> conflictedValueRfs = new List<ResourceField>();

            foreach (ResourceFieldSyncDTO rfData in sourceData)
            {
                ResourceField rf = GetResourceFieldBy(rfData.Name);

                if (rf != null)
                {
                    // An existing field keeps its Id and is updated in place; its conflict state
                    // is checked only after this sync.
                    rf.Sync(rfData.DataType, rfData.Position, rfData.Values);

                    if (rf.HasConflictedValues)
                    {
                        conflictedValueRfs.Add(rf);
                    }
                }
                else
                {
                    rf = ResourceField.Factory.CreateFrom(rfData);
                    // Add throws if the new field's id is already present; fields created here are
                    // never checked for conflicts.
                    this.resourceFields.Add(rf.Id, rf);
                }
            }

            // Remove any resource field that is not used anymore.
            foreach (ResourceField rf in this.resourceFields
                .Values
                .Where(rf => !sourceData.Any(sd => string.Equals(sd.Name, rf.Name, StringComparison.InvariantCultureIgnoreCase)))
                .ToList())
            {
                // The removal set was copied with ToList, so removing here does not disturb
                // enumeration. Example: fields A, B, C and source a, B, D leave A and B synced, D
                // added and C removed.
                this.resourceFields.Remove(rf.Id);
            }

            this.RaiseOnChanged();

            if (conflictedValueRfs.Count > 0)
            {
                // The event is recorded after the change is raised, and only when some matched
                // field reported conflicted values.
                this.Record(new ResourceFieldsWithConflictedValueSynced(this, conflictedValueRfs));
            }
        }

        public void Import(IEnumerable<ResourceFieldSyncDTO> sourceData)
        {
            if (sourceData is null || sourceData.Count() == 0)
            {
                // Unlike Sync, empty input leaves the fields untouched and raises no change.
                return;
            }

            foreach (ResourceFieldSyncDTO rfData in sourceData)
            {
                // No name matching happens here: every DTO becomes a new field, nothing is
                // removed, and a duplicate id makes Add throw.
                ResourceField rf = ResourceField.Factory.CreateFrom(rfData);
                this.resourceFields.Add(rf.Id, rf);
            }

            this.RaiseOnChanged();
        }

        public ResourceFieldLibrarySnapshot GetSnapshot()
        {
            // The snapshot holds each field's own snapshot together with the ids and lastSync,
            // which CreateFrom needs to rebuild the library.
            return new ResourceFieldLibrarySnapshot
            {
                Id = this.id,
                ProposalId = this.proposal,
                ResourceFields = this.resourceFields.Values.Select(d => d.GetSnapshot()).ToList(),
                LastSync = this.lastSync
            };
        }
    }
}
