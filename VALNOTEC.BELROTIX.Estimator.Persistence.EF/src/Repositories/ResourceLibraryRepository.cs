/*
 * Translates resource libraries between the domain model and the Entity Framework data model,
 * working through snapshots in both directions. Reads look up the library row by id or by proposal
 * and attach its resources, split into normal and conflicted lists by the Conflicted flag. Reads
 * also consider entities that were added to the context but not yet saved, so a library created
 * earlier in the same unit of work can be found again. Writes only stage inserts, updates and
 * removals on the shared context, and nothing here saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ResourceLibraryRepository : BaseContextProvider, IResourceLibraryRepository
    {
        public ResourceLibraryRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns null when no row has the id; SingleOrDefaultAsync throws if more than one row
        /// matches.
        /// </summary>
        public virtual async Task<ResourceLibrary> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            var data = await Context.ResourceLibrarySet.SingleOrDefaultAsync(r => r.Id == id.Value);
            return data == null ? null : ResourceLibrary.Factory.CreateFrom(CreateResourceLibraryDataSnapshot(data));
        }

        /// <summary>
        /// Looks up the single library tied to a proposal, first in the database and then among
        /// pending inserts.
        /// </summary>
        public virtual async Task<ResourceLibrary> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            var data = await Context.ResourceLibrarySet
                .SingleOrDefaultAsync(r => r.ProposalId == proposalId.Value);

            // A library added to the context but not yet saved is not returned by the database
            // query, so the change tracker's Added entries are searched as well.
            if (data == null)
            {
                data = Context.ChangeTracker.Entries<ResourceLibraryData>()
                    .SingleOrDefault(r => r.State == EntityState.Added && r.Entity.ProposalId == proposalId.Value)?.Entity;
                if (data == null)
                {
                    return null;
                }
            }

            return ResourceLibrary.Factory.CreateFrom(CreateResourceLibraryDataSnapshot(data));
        }

        /// <summary>
        /// Stages the library row and all of its resources as inserts; conflicted resources are
        /// written with Conflicted set to true.
        /// </summary>
        public virtual void Create(ResourceLibrary data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            ResourceLibrarySnapshot snapshot = data.GetSnapshot();
            Context.ResourceLibrarySet.Add(snapshot.GetData());
            CreateResources(data.Id, snapshot);
        }

        /// <summary>
        /// Reconciles the stored library and its resources with the domain object. A library whose
        /// proposal differs from the stored one is rejected before anything is staged.
        /// </summary>
        public virtual void Update(ResourceLibrary data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            ResourceLibraryData libraryData = this.GetResourceLibraryData(data.Id);
            if (libraryData.ProposalId != data.Proposal.Value)
            {
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }

            ResourceLibrarySnapshot snapshot = data.GetSnapshot();

            UpdateResources(data.Id, snapshot);

            libraryData.LastSync = snapshot.LastSync;

            // Only a row that already exists is marked for update; a row still in the Added state
            // stays a pending insert and carries the new LastSync with it.
            if (Context.Entry(libraryData).State != EntityState.Added)
            {
                Context.ResourceLibrarySet.Update(libraryData);
            }
        }

        /// <summary>
        /// Single throws when no library row has the id, so deleting an unknown library fails
        /// instead of doing nothing.
        /// </summary>
        public virtual void Delete(ResourceLibrary data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            var libraryData = Context.ResourceLibrarySet.Single(r => r.Id == data.Id.Value);

            if (libraryData.ProposalId != data.Proposal)
            {
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }

            Context.ResourceLibrarySet.Remove(libraryData);
        }

        #region Private Methods

        /// <summary>
        /// Returns null when the id is neither in the database nor among pending inserts.
        /// </summary>
        private ResourceLibraryData GetResourceLibraryData(Guid libraryId)
        {
            ResourceLibraryData libraryData = Context.ResourceLibrarySet
                .SingleOrDefault(r => r.Id == libraryId);

            if (libraryData == null)
            {
                libraryData = Context.ChangeTracker.Entries<ResourceLibraryData>()
                    .SingleOrDefault(r => r.State == EntityState.Added && r.Entity.Id == libraryId)?.Entity;
            }

            return libraryData;
        }

        /// <summary>
        /// Resources are split by their stored Conflicted flag; for example, rows A and B unflagged
        /// and C flagged give Resources [A, B] and ConflictedResources [C].
        /// </summary>
        private ResourceLibrarySnapshot CreateResourceLibraryDataSnapshot(ResourceLibraryData resourceLibrary)
        {
            var snapshot = resourceLibrary.GetSnapshot();
            List<ResourceData> resources = GetResources(resourceLibrary.Id);

            snapshot.Resources = resources.Where(r => !r.Conflicted).Select(r => r.GetSnapshot()).ToList();
            snapshot.ConflictedResources = resources.Where(r => r.Conflicted).Select(r => r.GetSnapshot()).ToList();

            return snapshot;
        }

        /// <summary>
        /// Local holds the entities the context tracks, including unsaved additions the database
        /// query cannot see; Union merges the two sources under ResourceDataComparer.
        /// </summary>
        private List<ResourceData> GetResources(Guid resourceLibraryId)
        {
            return Context.ResourceSet.Local
                .Where(r => r.ResourceLibraryId == resourceLibraryId)
                .Union(Context.ResourceSet.Where(r => r.ResourceLibraryId == resourceLibraryId), new ResourceDataComparer()).ToList();
		}

        /// <summary>
        /// When both lists are null there is nothing to add; when only one is null, the other is
        /// still written.
        /// </summary>
        private void CreateResources(EntityId resourceLibraryId, ResourceLibrarySnapshot snapshot)
        {
            if (snapshot.Resources == null && snapshot.ConflictedResources == null)
            {
                return;
            }

            var resourceDatas = snapshot.Resources?.Select(r =>
            {
                var res = r.GetData();
                res.ResourceLibraryId = resourceLibraryId;
                return res;
            }).ToList() ?? new List<ResourceData>();

            if (snapshot.ConflictedResources != null)
            {
                resourceDatas.AddRange(snapshot.ConflictedResources.Select(r =>
                    {
                        var res = r.GetData();
                        res.ResourceLibraryId = resourceLibraryId;
                        res.Conflicted = true;
                        return res; 
                    }));
            }

            Context.ResourceSet.AddRange(resourceDatas);
        }

        /// <summary>
        /// Compares the stored resources with the snapshot. Each stored resource that the snapshot
        /// names is removed from the dictionary, and whatever remains is deleted.
        /// </summary>
        private void UpdateResources(EntityId libraryId, ResourceLibrarySnapshot snapshot)
        {
            // ToDictionary throws if an Id appears twice in the merged set.
            Dictionary<Guid, ResourceData> resources = Context.ResourceSet.Local
                .Where(r => r.ResourceLibraryId == libraryId.Value)
                .Union(Context.ResourceSet.Where(r => r.ResourceLibraryId == libraryId.Value), new ResourceDataComparer())
                .ToDictionary(d => d.Id);

            var resourcesToAdd = new List<ResourceData>();
            var resourcesToUpdate = new List<ResourceData>();

            foreach (var resource in snapshot.Resources)
            {
                if (resources.TryGetValue(resource.Id, out ResourceData data))
                {
                    // The row is updated when Map reports a change or when it was conflicted and
                    // is now a normal resource, so that moving a resource between lists still
                    // rewrites its flag.
                    if (data.Map(resource) || data.Conflicted)
                    {
                        data.Conflicted = false;
                        resourcesToUpdate.Add(data);
                    }

                    resources.Remove(resource.Id);
                }
                else
                {
                    data = resource.GetData();
                    data.ResourceLibraryId = libraryId.Value;
                    resourcesToAdd.Add(data);
                }
            }

            foreach(var resource in snapshot.ConflictedResources)
            {
                if (resources.TryGetValue(resource.Id, out ResourceData data))
                {
                    // Mirrors the loop above: the row is updated on a change or when it must
                    // become conflicted.
                    if (data.Map(resource) || !data.Conflicted)
                    {
                        data.Conflicted = true;
                        resourcesToUpdate.Add(data);
                    }

                    resources.Remove(resource.Id);
                }
                else
                {
                    data = resource.GetData();
                    data.ResourceLibraryId = libraryId.Value;
                    data.Conflicted = true;
                    resourcesToAdd.Add(data);
                }

            }

            if (resourcesToAdd.Count > 0)
            {
                Context.ResourceSet.AddRange(resourcesToAdd);
            }

            if(resourcesToUpdate.Count > 0)
            {
                // Resources still pending as inserts are left out so they stay inserts.
                Context.ResourceSet.UpdateRange(resourcesToUpdate.Where(r => Context.Entry(r).State != EntityState.Added));
            }

            // Stored resources missing from both lists are deleted. For example, stored A, B, C
            // against snapshot Resources [A, D] and ConflictedResources [B] updates A and B as
            // needed, adds D and deletes C.
            if(resources.Count > 0)
            {
                // Rate table elements that reference a deleted resource are removed too, so none
                // is left pointing at a missing resource.
                Context.DirectRateTableElementSet.RemoveRange(Context.DirectRateTableElementSet.Where(e => resources.Keys.Any(k => k == e.ResourceId)));
                Context.ResourceSet.RemoveRange(resources.Values);
            }

		}
        /// <summary>
        /// Two resources are equal when both Id and ResourceLibraryId match, and a null is equal
        /// only to another null.
        /// </summary>
        private class ResourceDataComparer : IEqualityComparer<ResourceData>
        {
            public bool Equals(ResourceData x, ResourceData y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if(x == null || y == null)
                {
                    return false;
                }

                return x.Id == y.Id && x.ResourceLibraryId == y.ResourceLibraryId;
            }

            public int GetHashCode(ResourceData obj)
            {
                return obj.GetHashCode();
            }
        }
        #endregion
    }
}
