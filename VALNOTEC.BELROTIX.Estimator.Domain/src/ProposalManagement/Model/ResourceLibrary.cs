/*
 * Keeps the resources of one proposal in two maps keyed by id: active resources and conflicted
 * ones, which are held apart and not treated as current. Lookups by name ignore case and try the
 * active map before the conflicted one. Sync reconciles the library against incoming rate
 * elements: it updates matches, promotes conflicted matches, adds new entries and demotes active
 * entries that are absent from the input. A change notification then restamps LastSync. Factory
 * builds libraries that are empty, restored from a snapshot, or copied to another proposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using Sync = VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using DomainEvents = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceLibrary : AggregateRoot
    {
        private EntityId proposal;
        private IDictionary<EntityId, Resource> resources;
        private IDictionary<EntityId, Resource> conflictedResources;

        private DateTime? lastSync;

        private ResourceLibrary(EntityId id, EntityId proposal)
            : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

            resources = new Dictionary<EntityId, Resource>();
            conflictedResources = new Dictionary<EntityId, Resource>();
        }

        public EntityId Proposal { get { return this.proposal; } }

        public DateTime? LastSync { get { return lastSync; } }

        /// <summary>
        /// A default argument means "now in UTC", so there is no way to store DateTime.MinValue as
        /// a sync time.
        /// </summary>
        public void UpdateSync(DateTime sync = default(DateTime))
        {
            lastSync = (sync == default(DateTime)) ? DateTime.UtcNow : sync;
        }

        /// <summary>
        /// Each change notification handled here also stamps LastSync with the current UTC time, so
        /// Sync and Import both record when they ran.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            UpdateSync();
        }

        /// <summary>
        /// The Conflicted flag chooses which map is searched, and the other map is never checked. A
        /// missing id gives null rather than an exception.
        /// </summary>
        public Resource GetResourceBy(ResourceInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (info.Conflicted)
            {
                return conflictedResources.TryGetValue(info.Id.Value, out Resource conflicted) ? conflicted : null;
            }

            return resources.TryGetValue(info.Id.Value, out Resource resource) ? resource : null;
        }

        /// <summary>
        /// Returns ResourceInfo.Empty rather than null when neither map has the name.
        /// </summary>
        public ResourceInfo GetResourceInfo(StandardName name)
        {
            var resource = GetResourceBy(name);
            if (resource != null)
            {
                return ResourceInfo.Create(resource.Id, resource.InputType, false);
            }

            resource = GetConflictedResourceBy(name);
            if (resource != null)
            {
                return ResourceInfo.Create(resource.Id, resource.InputType, true);
            }

            return ResourceInfo.Empty;
        }

        /// <summary>
        /// Works like GetResourceInfo, except that an unknown name is never answered with Empty. It
        /// adds a new conflicted resource with fresh id, no description, class "Other" and rate
        /// type "Cost", and returns its info. No change notification is raised for that addition.
        /// </summary>
        public ResourceInfo GetTravelResourceInfo(StandardName name)
        {
            var resource = GetResourceBy(name);
            if (resource != null)
            {
                return ResourceInfo.Create(resource.Id, resource.InputType, false);
            }

            resource = GetConflictedResourceBy(name);
            if (resource != null)
            {
                return ResourceInfo.Create(resource.Id, resource.InputType, true);
            }

            var newResource = Resource.Factory.Create(EntityId.NextId(), name, null, "Other", null, "Cost");
            conflictedResources.Add(newResource.Id, newResource);

            return ResourceInfo.Create(newResource.Id, newResource.InputType, true);
        }

        public bool HasResources => resources.Count > 0;

        public IEnumerable<Resource> GetResources()
        {
            return resources.Values;
        }

        public Resource GetResourceBy(EntityId id)
        {
            return resources.TryGetValue(id, out Resource resource) ? resource : null;
        }

        /// <summary>
        /// Name matching ignores case, and the first match in dictionary order wins if names
        /// repeat.
        /// </summary>
        public Resource GetResourceBy(StandardName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            return resources
                .Values
                .FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool HasConflictedResources => conflictedResources.Count > 0;

        public IEnumerable<Resource> GetConflictedResources()
        {
            return conflictedResources.Values;
        }

        public Resource GetConflictedResourceBy(EntityId id)
        {
            return conflictedResources.TryGetValue(id, out Resource resource) ? resource : null;
        }

        public Resource GetConflictedResourceBy(StandardName name)
        {
            return conflictedResources
                .Values
                .FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Dictionary.Add throws if a resource with the same id is already conflicted.
        /// </summary>
        public void AddConflictedResource(Resource data)
        {
            conflictedResources.Add(data.Id, data);
        }

        /// <summary>
        /// Ids that are not present are skipped silently by Dictionary.Remove.
        /// </summary>
        public void RemoveConflictedResources(IEnumerable<EntityId> unusedIds)
        {
            foreach (EntityId id in unusedIds)
            {
                conflictedResources.Remove(id);
            }
        }

        /// <summary>
        /// Null input is treated as empty, which demotes every active resource to conflicted.
        /// Example: active {a, C}, conflicted {B}, input {A, b}. Here a is updated from A and B is
        /// promoted under its old id from b. C, which matches nothing in the input, is moved to
        /// conflicted. The ResourceLibraryWithConflictedSynced event is then recorded because C is
        /// conflicted.
        /// </summary>
        public void Sync(IEnumerable<Sync::DirectRateElementSyncDTO> sourceData)
        {
            sourceData = sourceData ?? Enumerable.Empty<Sync::DirectRateElementSyncDTO>();

            foreach (Sync::DirectRateElementSyncDTO data in sourceData)
            {
                // The lookup ignores case here, as does GetNewConflictedData, so a resource matched
                // here only by case stays active afterwards.
                Resource resource = GetResourceBy(data.Resource);
                if (resource != null)
                {
                    // Updates in place, so the id and any references to this resource stay valid.
                    resource.Sync(data.Description, data.ResourceType, data.ResourceClass, data.RateType);
                    continue;
                }

                Resource conflicted = GetConflictedResourceBy(data.Resource);
                if (conflicted != null)
                {
                    // Promotion rebuilds the resource from the incoming data but keeps the
                    // conflicted id, so existing references to that id now find it in the active
                    // map.
                    resources.Add(conflicted.Id, Resource.Factory.Create(conflicted.Id, data.Resource, data.Description, data.ResourceType, data.ResourceClass, data.RateType));
                    conflictedResources.Remove(conflicted.Id);

                    continue;
                }

                // If the input names the same resource twice, the first occurrence creates it here
                // and the second finds and updates it in the first branch.
                resource = Resource.Factory.Create(EntityId.NextId(), data.Resource, data.Description, data.ResourceType, data.ResourceClass, data.RateType);
                resources.Add(resource.Id, resource);
            }

            // Demotion runs after the loop, so resources just added or promoted are checked too;
            // they always match the input they came from.
            foreach (Resource data in GetNewConflictedData(sourceData))
            {
                conflictedResources.Add(data.Id, data);
                resources.Remove(data.Id);
            }

            // The event is recorded whenever any conflicted resource remains, including ones left
            // from earlier syncs, not only new ones.
            base.RaiseOnChanged();
            if (HasConflictedResources)
            {
                Record(new DomainEvents::ResourceLibraryWithConflictedSynced(this));
            }
        }

        /// <summary>
        /// Returns a separate list so the caller can remove entries from resources without altering
        /// the dictionary while it is being enumerated. The input is searched once for each active
        /// resource.
        /// </summary>
        private List<Resource> GetNewConflictedData(IEnumerable<Sync::DirectRateElementSyncDTO> sourceData)
        {
            var newConflicts = new List<Resource>();
            foreach (Resource resource in resources.Values)
            {
                bool isOld = sourceData.Any(d => string.Equals(resource.Name, d.Resource, StringComparison.InvariantCultureIgnoreCase));
                if (!isOld)
                {
                    newConflicts.Add(resource);
                }
            }

            return newConflicts;
        }

        /// <summary>
        /// Unlike Sync, Import never matches by name: every element becomes a new resource with a
        /// fresh id, even if that name already exists. Empty or null input returns early and raises
        /// no change, so LastSync stays unchanged.
        /// </summary>
        public void Import(IEnumerable<Sync::DirectRateElementSyncDTO> sourceData)
        {
            if (sourceData == null || sourceData.Count() == 0)
            {
                return;
            }

            foreach (Sync::DirectRateElementSyncDTO data in sourceData)
            {
                Resource resource = Resource.Factory.Create(EntityId.NextId(), data.Resource, data.Description, data.ResourceType, data.ResourceClass, data.RateType);
                resources.Add(resource.Id, resource);
            }
            
            RaiseOnChanged();
        }

        /// <summary>
        /// Flattens both maps into snapshot lists, which CreateFrom reverses.
        /// </summary>
        public ResourceLibrarySnapshot GetSnapshot()
        {
            return new ResourceLibrarySnapshot()
            {
                Id = this.id.Value,
                ProposalId = this.proposal.Value,

                LastSync = lastSync,
                Resources = this.resources
                    .Values
                    .Select(r => r.GetSnapshot())
                    .ToList(),
                ConflictedResources = this.conflictedResources
                    .Values
                    .Select(r => r.GetSnapshot())
                    .ToList()
            };
        }

        public static class Factory
        {
            public static ResourceLibrary Create(EntityId id, EntityId proposal)
            {
                return new ResourceLibrary(id, proposal);
            }

            /// <summary>
            /// The initializer replaces the empty maps the constructor made. ToDictionary throws if
            /// the snapshot holds two resources with the same id.
            /// </summary>
            public static ResourceLibrary CreateFrom(ResourceLibrarySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                return new ResourceLibrary(snapshot.Id, snapshot.ProposalId)
                {
                    lastSync = snapshot.LastSync,
                    resources = snapshot.Resources
                        .Select(r => Resource.Factory.CreateFrom(r))
                        .ToDictionary(r => r.Id),
                    conflictedResources = snapshot.ConflictedResources
                        .Select(r => Resource.Factory.CreateFrom(r))
                        .ToDictionary(r => r.Id)
                };
            }

            /// <summary>
            /// The relocator supplies both the target proposal and the new library id. Each
            /// resource is copied through the same relocator, and LastSync is carried over
            /// unchanged.
            /// </summary>
            public static ResourceLibrary CopyFrom(ResourceLibrary source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                if (relocator == null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }

                Guid proposalId = relocator.Resolve(source.Proposal.Value);
                // Copying onto the source's own proposal is rejected, so a copy always belongs to
                // a different proposal.
                if (source.Proposal == proposalId)
                {
                    throw new InvalidOperationException("Cannot copy Resource Library Data to same proposal.");
                }

                return new ResourceLibrary(relocator.SourceData.Resources.Relocate(source.Id.Value), proposalId)
                {
                    lastSync = source.LastSync,
                    resources = source.GetResources()
                        .Select(r => Resource.Factory.CopyFrom(r, relocator))
                        .ToDictionary(r => r.Id),
                    conflictedResources = source.GetConflictedResources()
                        .Select(r => Resource.Factory.CopyFrom(r, relocator))
                        .ToDictionary(r => r.Id)
                };
            }
        }
    }
}
