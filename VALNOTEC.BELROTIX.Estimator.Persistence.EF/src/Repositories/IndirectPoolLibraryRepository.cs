/*
 * Maps IndirectPoolLibrary aggregates to EF data rows and back, scoped to a proposal. Reads find
 * the library row, fall back to libraries added to the context but not yet saved, then gather the
 * library's pools from both the context's local cache and the database and split them by their
 * Conflicted flag into a snapshot for the factory. Create adds the library and all its pools;
 * Update reconciles stored pools against the snapshot; Delete removes the library row. None of
 * these methods call SaveChanges, so every change stays pending in the shared context until the
 * caller saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class IndirectPoolLibraryRepository: BaseContextProvider, IIndirectPoolLibraryRepository
    {
		#region Constructor
        public IndirectPoolLibraryRepository(EstimatorDatabaseContext context) : base(context) { }
		#endregion
		
		#region FindBy...
        /// <summary>
        /// The id is cast to object so the null check cannot go through an overloaded == operator.
        /// The query reads only the database, so a library added to the context but not yet saved
        /// is not found and null is returned.
        /// </summary>
        public virtual async Task<IndirectPoolLibrary> FindByAsync(EntityId id)
        {
            if((object)id == null)
            {
                throw new ArgumentNullException("id");
            }
            var data = await Context.IndirectPoolLibrarySet.SingleOrDefaultAsync(i => i.Id == id.Value);
            if(data == null)
            {
                return null;
            }
            return IndirectPoolLibrary.Factory.CreateFrom(CreateIndirectPoolLibraryDataSnapshot(data));
        }
        
        public virtual async Task<IndirectPoolLibrary> FindByProposalAsync(EntityId proposalId)
        {
            if((object)proposalId == null)
            {
                throw new ArgumentNullException("proposalId");
            }
            // Looks the library up by its owning proposal; SingleOrDefaultAsync throws if more
            // than one stored library belongs to the proposal.
            var data = await Context.IndirectPoolLibrarySet.SingleOrDefaultAsync(i => i.ProposalId == proposalId.Value);
            if(data == null)
            {
                // The database query cannot see unsaved rows, so the change tracker is searched
                // for a library still in the Added state for this proposal.
                data = Context.ChangeTracker.Entries<IndirectPoolLibraryData>()?
                        .SingleOrDefault(i => i.State == EntityState.Added && i.Entity.ProposalId == proposalId.Value)?.Entity;
                if(data == null)
                {
                    return null;
                }
            }
            
            return IndirectPoolLibrary.Factory.CreateFrom(CreateIndirectPoolLibraryDataSnapshot(data));
        }

		#endregion
				
		#region Crud methods
		public virtual void Create(IndirectPoolLibrary data)
		{
            if((object)data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The library row and its pools come from one snapshot; each pool gets this library's
            // id as its foreign key.
            var snapshot = data.GetSnapshot();
            Context.IndirectPoolLibrarySet.Add(snapshot.GetData());
            CreateIndirectPools(data.Id, snapshot);
        }
			
		public virtual void Update(IndirectPoolLibrary data)
		{
            if((object)data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The lookup also covers a library added earlier in the same context and not yet
            // saved.
            var existingData = GetIndirectPoolLibraryData((Guid)data.Id);
            // A library cannot be moved to another proposal: the stored ProposalId must equal the
            // aggregate's, or an ArgumentException is thrown before anything is changed.
            if(existingData.ProposalId != (Guid)data.Proposal)
            {
				throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }
            var snapshot = data.GetSnapshot();
            UpdateIndirectPools(data.Id, snapshot);
            existingData.LastSync = snapshot.LastSync;
            // Only a library that already exists is marked for update; one still pending insertion
            // is left in its Added state.
            if(Context.Entry(existingData).State != EntityState.Added)
            {
                Context.IndirectPoolLibrarySet.Update(existingData);
            }
        }
			
		public virtual void Delete(IndirectPoolLibrary data)
		{
            if((object)data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Single throws if no stored library has this id, so deleting an unsaved or unknown
            // library fails here.
            var rateTable = Context.IndirectPoolLibrarySet.Single(i => i.Id == data.Id.Value);
            if(rateTable.ProposalId != (Guid)data.Proposal)
            {
				throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }
            // This method removes only the library row itself.
            Context.IndirectPoolLibrarySet.Remove(rateTable);
        }
		#endregion

        /// <summary>
        /// Returns the stored row if present, otherwise an Added entry from the change tracker,
        /// otherwise null.
        /// </summary>
        private IndirectPoolLibraryData GetIndirectPoolLibraryData(Guid libraryId)
        {
            var indirectPoolLibrary = Context.IndirectPoolLibrarySet.SingleOrDefault(i => i.Id == libraryId);
            if(indirectPoolLibrary == null)
            {
                indirectPoolLibrary = Context.ChangeTracker.Entries<IndirectPoolLibraryData>()?
                .SingleOrDefault(i => i.State == EntityState.Added && i.Entity.Id == libraryId)?.Entity;
            }
            return indirectPoolLibrary;
        }
        
        private IndirectPoolLibrarySnapshot CreateIndirectPoolLibraryDataSnapshot(IndirectPoolLibraryData indirectPoolLibrary)
        {
            var snapshot = indirectPoolLibrary.GetSnapshot();
            var indirectPools = GetIndirectPools(indirectPoolLibrary.Id);

            // Pools are split by the stored Conflicted flag into the snapshot's two lists, so the
            // domain model sees them as separate collections.
            snapshot.IndirectPools = indirectPools.Where(i => !i.Conflicted).Select(i => i.GetSnapshot()).ToList();
            snapshot.ConflictedIndirectPools = indirectPools.Where(i => i.Conflicted).Select(i => i.GetSnapshot()).ToList();

            return snapshot;
        }
        
        private List<IndirectPoolData> GetIndirectPools(Guid indirectPoolLibraryId)
        {
            // The local cache comes first in the union, so a pool that is tracked, including one
            // added but not yet saved, is kept ahead of the database copy with the same key.
            return Context.IndirectPoolSet.Local.Where(i => i.IndirectPoolLibraryId == indirectPoolLibraryId)
                                    .Union(Context.IndirectPoolSet.Where(i => i.IndirectPoolLibraryId == indirectPoolLibraryId), 
                                   new IndirectPoolDataComparer())
                                   .ToList();
        }

        /// <summary>
        /// Treats two pool rows as equal when both their Id and their library id match.
        /// </summary>
        private class IndirectPoolDataComparer : IEqualityComparer<IndirectPoolData>
        {
            public bool Equals(IndirectPoolData x, IndirectPoolData y)
            {
                if(ReferenceEquals(x, y))
                {
                    return true;
                }
                if(x == null || y == null)
                {
                    return false;
                }
                return (x.Id == y.Id && x.IndirectPoolLibraryId == y.IndirectPoolLibraryId);
            }

            public int GetHashCode(IndirectPoolData obj)
            {
                return obj.GetHashCode();
            }
        }

        private void CreateIndirectPools(EntityId indirectPoolLibraryId, IndirectPoolLibrarySnapshot snapshot)
        {
            // Only when both lists are null is there nothing to add; if just one is null, it is
            // treated as empty.
            if(snapshot.IndirectPools == null && snapshot.ConflictedIndirectPools == null)
            {
                return;
            }
            // Regular pools are listed first, then conflicted pools with Conflicted forced to
            // true.
            var indirectPools = snapshot.IndirectPools?.Select(i =>
                {
                   var data = i.GetData();
                   data.IndirectPoolLibraryId = (Guid)indirectPoolLibraryId;
                   return data;
                }).ToList() ?? new List<IndirectPoolData>();
            if(snapshot.ConflictedIndirectPools != null)
            indirectPools.AddRange(snapshot.ConflictedIndirectPools.Select(i => {
               var data = i.GetData();
               data.IndirectPoolLibraryId = (Guid)indirectPoolLibraryId;
               data.Conflicted = true;
               return data;
            }));
            Context.IndirectPoolSet.AddRange(indirectPools);
        }
        
        private void UpdateIndirectPools(EntityId libraryId, IndirectPoolLibrarySnapshot snapshot)
        {
            // Existing pools are keyed by Id; ToDictionary throws if two rows share an Id. Each
            // entry still left in the dictionary after both loops is a pool the snapshot no longer
            // holds.
            var indirectPools = Context.IndirectPoolSet.Local.Where(i => i.IndirectPoolLibraryId == libraryId.Value)
                                    .Union(Context.IndirectPoolSet.Where(i => i.IndirectPoolLibraryId == libraryId.Value), 
                                            new IndirectPoolDataComparer())
                                    .ToDictionary(d => d.Id);
            var newIndirectPools = new List<IndirectPoolData>();
            var updatedIndirectPools = new List<IndirectPoolData>();
            foreach (var indirectPoolSnapshot in snapshot.IndirectPools)
            {
                if(indirectPools.TryGetValue(indirectPoolSnapshot.Id, out var indirectPoolModel))
                {
                    // A matched pool is queued for update if Map reports a change or if it was
                    // conflicted and must now be cleared. Example: stored A, B and C; snapshot
                    // pools A (unchanged) and D; conflicted B (stored as not conflicted). A is
                    // left untouched, D is added, B is flipped to conflicted and updated, and C is
                    // deleted.
                    if(indirectPoolModel.Map(indirectPoolSnapshot) || indirectPoolModel.Conflicted)
                    {
                        indirectPoolModel.Conflicted = false;
                        updatedIndirectPools.Add(indirectPoolModel);
                    }
                    // Removing the matched entry is what stops this pool from being deleted at the
                    // end.
                    indirectPools.Remove(indirectPoolSnapshot.Id);
                    continue;
                }
                indirectPoolModel = indirectPoolSnapshot.GetData();
                indirectPoolModel.IndirectPoolLibraryId = libraryId.Value;
                newIndirectPools.Add(indirectPoolModel);
            }
            foreach (var indirectPoolSnapshot in snapshot.ConflictedIndirectPools)
            {
                if(indirectPools.TryGetValue(indirectPoolSnapshot.Id, out var indirectPoolModel))
                {
                    // The mirror of the first loop: an update is needed if Map reports a change or
                    // if the pool was not yet flagged as conflicted.
                    if(indirectPoolModel.Map(indirectPoolSnapshot) || !indirectPoolModel.Conflicted)
                    {
                        indirectPoolModel.Conflicted = true;
                        updatedIndirectPools.Add(indirectPoolModel);
                    }
                    indirectPools.Remove(indirectPoolSnapshot.Id);
                    continue;
                }
                indirectPoolModel = indirectPoolSnapshot.GetData();
                indirectPoolModel.IndirectPoolLibraryId = libraryId.Value;
                indirectPoolModel.Conflicted = true;
                newIndirectPools.Add(indirectPoolModel);
            }
            if(newIndirectPools.Count > 0)
            {
                Context.IndirectPoolSet.AddRange(newIndirectPools);
            }
            if(updatedIndirectPools.Count > 0)
            {
                // Pools still pending insertion are left out so that they keep their Added state.
                Context.IndirectPoolSet.UpdateRange(updatedIndirectPools.Where(i => Context.Entry(i).State != EntityState.Added));
            }
            if(indirectPools.Count > 0)
            {
                // Rate table elements that point at the pools being dropped are removed first,
                // then the pools themselves.
                Context.IndirectRateTableElementSet.RemoveRange(Context.IndirectRateTableElementSet.Where(e => indirectPools.Keys.Any(k => k == e.IndirectPoolId)));
                Context.IndirectPoolSet.RemoveRange(indirectPools.Values);
            }
        }
    }
}
