/*
 * Persists rate band libraries and their rate bands through an Entity Framework Core context,
 * converting between stored data rows and the domain RateBandLibrary by way of snapshots. Reads
 * load a library row, gather its bands from both the context's tracked entities and the database,
 * split them by their Conflicted flag into normal and conflicted lists, and pass the snapshot to
 * RateBandLibrary.Factory. Writes only register additions, modifications and removals with the
 * context, so nothing reaches the database until the context is saved. Lookups also check entries
 * still in the Added state, so a library created earlier in the same unit of work can be found and
 * updated before any save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
#pragma warning disable EF1001

    public class RateBandLibraryRepository : BaseContextProvider, IRateBandLibraryRepository
    {
        public RateBandLibraryRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<RateBandLibrary> FindByAsync(EntityId id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            // This query reaches only the database, so a library added but not yet saved yields
            // null here, unlike FindByProposalAsync. SingleOrDefaultAsync throws if more than one
            // row matches.
            var rateBandLibrary = await Context.RateBandLibrarySet
                                           .SingleOrDefaultAsync(r => r.Id == id.Value);

            if (rateBandLibrary == null)
            {
                return null;
            }

            // The snapshot carries both band lists, built by CreateRateBandLibraryDataSnapshot.
            var snapshot = CreateRateBandLibraryDataSnapshot(rateBandLibrary);
            return RateBandLibrary.Factory.CreateFrom(snapshot);
        }

        public virtual async Task<RateBandLibrary> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
                throw new ArgumentNullException(nameof(proposalId));

            var rateBandLibrary = await Context.RateBandLibrarySet
                                           .SingleOrDefaultAsync(r => r.ProposalId == proposalId.Value);

            if (rateBandLibrary == null)
            {
                // Library has already been created and is not commited yet
                rateBandLibrary = Context.ChangeTracker
                                         .Entries<RateBandLibraryData>()
                                         .SingleOrDefault(r => r.State == EntityState.Added && r.Entity.ProposalId == proposalId.Value)?
                                         .Entity;

                if (rateBandLibrary == null)
                {
                    return null;
                }
            }

            var snapshot = CreateRateBandLibraryDataSnapshot(rateBandLibrary);
            return RateBandLibrary.Factory.CreateFrom(snapshot);
        }

        /// <summary>
        /// Adds the library row and all of its bands, normal and conflicted, to the context as new
        /// entities.
        /// </summary>
        public virtual void Create(RateBandLibrary data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            var snapshot = data.GetSnapshot();

            Context.RateBandLibrarySet.Add(snapshot.GetData());

            CreateRateBands(data.Id, snapshot);
        }

        public virtual void Update(RateBandLibrary data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // Finds the row in the database or among unsaved Added entries. A library's proposal
            // cannot be changed through Update, so a mismatch is rejected.
            var rateBandLibrary = GetRateBandLibraryData(data.Id);
            if (rateBandLibrary.ProposalId != data.Proposal)
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));

            var snapshot = data.GetSnapshot();

            // Bands are reconciled before the library row is marked, and both changes are written
            // by the same later save.
            UpdateRateBands(data.Id, snapshot);

            rateBandLibrary.LastSync = snapshot.LastSync;

            // A library still pending insertion is left in the Added state; calling Update on it
            // would mark it Modified instead of inserting it.
            if (Context.Entry(rateBandLibrary).State != EntityState.Added)
                Context.RateBandLibrarySet.Update(rateBandLibrary);
        }

        public virtual void Delete(RateBandLibrary data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // Single throws if the library is not in the database, so an unsaved Added library
            // cannot be deleted this way.
            var rateBandLibrary = Context.RateBandLibrarySet
                                         .Single(r => r.Id == data.Id.Value);

            if (rateBandLibrary.ProposalId != data.Proposal.Value)
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));

            Context.RateBandLibrarySet.Remove(rateBandLibrary);            
        }

        private RateBandLibraryData GetRateBandLibraryData(Guid libraryId)
        {
            // The database is checked first, then Added entries in the change tracker. The result
            // is null when neither has the library.
            var result = Context.RateBandLibrarySet
                                .SingleOrDefault(r => r.Id == libraryId)
                         ?? Context.ChangeTracker
                                   .Entries<RateBandLibraryData>()
                                   .SingleOrDefault(r => r.State == EntityState.Added && r.Entity.Id == libraryId)?
                                   .Entity;

            return result;
        }

        private RateBandLibrarySnapshot CreateRateBandLibraryDataSnapshot(RateBandLibraryData rateBandLibrary)
        {
            var result = DataHelper.GetSnapshot(rateBandLibrary);

            var rateBands = GetRateBands(rateBandLibrary.Id);

            // Bands are split by the stored Conflicted flag: RateBands gets those with false, and
            // ConflictedRateBands gets those with true.
            result.RateBands = rateBands.Where(r => !r.Conflicted).Select(r => DataHelper.GetSnapshot(r)).ToList();
            result.ConflictedRateBands = rateBands.Where(r => r.Conflicted).Select(r => DataHelper.GetSnapshot(r)).ToList();

            return result;
        }

        private List<RateBandData> GetRateBands(Guid rateBandLibraryId)
        {
            // Local holds the entities the context already tracks, including unsaved additions.
            // The database query adds rows not yet loaded. The comparer merges entries that match
            // on Id and library id.
            return Context.RateBandSet
                             .Local
                             .Where(r => r.RateBandLibraryId == rateBandLibraryId)
                             .Union(Context.RateBandSet
                                           .Where(r => r.RateBandLibraryId == rateBandLibraryId),
                                    new RateBandDataComparer())
                             .ToList();
        }

        private void CreateRateBands(EntityId rateBandLibraryId, RateBandLibrarySnapshot snapshot)
        {
            // A snapshot with neither list set adds no bands. If only one list is null, it counts
            // as empty.
            if (snapshot.RateBands == null && snapshot.ConflictedRateBands == null)
                return;

            var rateBands = snapshot.RateBands?.Select(r =>
            {
                var data = r.GetData();
                data.RateBandLibraryId = rateBandLibraryId;
                return data;
            })
                                              .ToList() ?? new List<RateBandData>();

            rateBands.AddRange(snapshot.ConflictedRateBands?.Select(r =>
            {
                var data = r.GetData();
                data.RateBandLibraryId = rateBandLibraryId;
                // The domain keeps conflicted bands in their own list, so the flag is set here to
                // keep them apart on the next read.
                data.Conflicted = true;
                return data;
            }) ?? Enumerable.Empty<RateBandData>());

            Context.RateBandSet.AddRange(rateBands);
        }

        private void UpdateRateBands(EntityId libraryId, RateBandLibrarySnapshot snapshot)
        {
            // The dictionary holds every known band of the library keyed by Id. Each band found in
            // the snapshot is removed from it, so whatever is left at the end was dropped from the
            // library.
            var rateBands = Context.RateBandSet
                                   .Local
                                   .Where(rb => rb.RateBandLibraryId == libraryId.Value)
                                   .Union(Context.RateBandSet
                                                 .Where(rb => rb.RateBandLibraryId == libraryId.Value),
                                          new RateBandDataComparer())
                                   .ToDictionary(d => d.Id);

            var addedRateBands = new List<RateBandData>();
            var updatedRateBands = new List<RateBandData>();

            foreach (var rateBandSnapshot in snapshot.RateBands)
            {
                if (rateBands.TryGetValue(rateBandSnapshot.Id, out var data))
                {
                    // A band is marked for update when mapping reports a change, or when it was
                    // conflicted and is now in the normal list. In that case the flag is cleared.
                    if (DataHelper.Map(data, rateBandSnapshot) || data.Conflicted)
                    {
                        data.Conflicted = false;
                        updatedRateBands.Add(data);
                    }

                    rateBands.Remove(rateBandSnapshot.Id);
                }
                else
                {
                    data = rateBandSnapshot.GetData();
                    data.RateBandLibraryId = libraryId.Value;
                    addedRateBands.Add(data);
                }
            }

            // Mirrors the loop above for conflicted bands. A known band is updated when mapping
            // reports a change or when it was not yet flagged as conflicted.
            foreach (var rateBandSnapshot in snapshot.ConflictedRateBands)
            {
                if (rateBands.TryGetValue(rateBandSnapshot.Id, out var data))
                {
                    if (DataHelper.Map(data, rateBandSnapshot) || !data.Conflicted)
                    {
                        data.Conflicted = true;
                        updatedRateBands.Add(data);
                    }

                    rateBands.Remove(rateBandSnapshot.Id);
                }
                else
                {
                    data = rateBandSnapshot.GetData();
                    data.RateBandLibraryId = libraryId.Value;
                    data.Conflicted = true;
                    addedRateBands.Add(data);
                }
            }

            // For example, with stored bands A, B and C, RateBands holding a changed A and
            // ConflictedRateBands holding a new D, A is updated, D is added as conflicted, and B
            // and C are removed.
            if (addedRateBands.Count > 0)
            {
                Context.RateBandSet.AddRange(addedRateBands);
            }

            if (updatedRateBands.Count > 0)
            {
                // Bands still in the Added state are skipped, so they are inserted rather than
                // marked Modified.
                Context.RateBandSet.UpdateRange(updatedRateBands.Where(r => Context.Entry(r).State != EntityState.Added));
            }

            if (rateBands.Count > 0)
            {
                // Table elements that point at the removed bands are deleted alongside them, so
                // the same save removes these dependent rows.
                Context.RateBandTableElementSet.RemoveRange(Context.RateBandTableElementSet.Where(e => rateBands.Keys.Any(k => k == e.RateBandId)));
                Context.RateBandSet.RemoveRange(rateBands.Values);
            }
        }

        private class RateBandDataComparer : IEqualityComparer<RateBandData>
        {
            /// <summary>
            /// Two bands are equal when they are the same reference, or when both are non-null and
            /// share Id and library id.
            /// </summary>
            public bool Equals(RateBandData x, RateBandData y)
            {
                if (Object.ReferenceEquals(x, y)) return true;

                if (x == null || y == null)
                    return false;

                return x.Id == y.Id && x.RateBandLibraryId == y.RateBandLibraryId;
            }

            public int GetHashCode(RateBandData obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
