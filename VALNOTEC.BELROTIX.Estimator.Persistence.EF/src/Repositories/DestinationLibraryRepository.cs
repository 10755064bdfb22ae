/*
 * Maps DestinationLibrary aggregates to and from EF Core rows, keeping one library row plus a set
 * of destination rows keyed by library id. Reads build a snapshot from the library row and its
 * destinations, split by the Conflicted flag, then pass it to DestinationLibrary.Factory. Writes
 * go the other way: they take the aggregate's snapshot and stage adds, updates and removes on the
 * shared context. Nothing is saved here, so the lookups also consult tracked entities in the Added
 * state, letting a library created earlier in the same unit of work be found and updated before
 * SaveChanges runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories {
    public class DestinationLibraryRepository : BaseContextProvider, IDestinationLibraryRepository {
        public DestinationLibraryRepository(EstimatorDatabaseContext context) : base(context) {
            
        }

        /// <summary>
        /// Returns null when no row has this id; a library only staged with Create and not yet
        /// saved is not found by this method.
        /// </summary>
        public virtual async Task<DestinationLibrary> FindByAsync(EntityId id) {
            if(id == null) {
                throw new ArgumentNullException(nameof(id));
            }

            var data = await Context.DestinationLibrarySet.SingleOrDefaultAsync(d => d.Id == id.Value);
            if(data == null) {
                return null;
            }

            return DestinationLibrary.Factory.CreateFrom(
                CreateDestinationLibraryDataSnapshot(data)
            );
        }

        /// <summary>
        /// SingleOrDefaultAsync throws if more than one library row shares the proposal id.
        /// </summary>
        public virtual async Task<DestinationLibrary> FindByProposalAsync(EntityId proposalId) {
            if(proposalId == null) {
                throw new ArgumentNullException(nameof(proposalId));
            }

            var data = await Context.DestinationLibrarySet.SingleOrDefaultAsync(d => d.ProposalId == proposalId.Value);
            if(data == null) {
                // The database query cannot see entities that are added but not yet saved, so this
                // falls back to tracked entries in the Added state.
                data = Context.ChangeTracker
                    .Entries<DestinationLibraryData>()
                    .SingleOrDefault(d => d.State == EntityState.Added && d.Entity.ProposalId == proposalId.Value)
                    ?.Entity;
                if(data == null) {
                    return null;
                }
            }

            return DestinationLibrary.Factory.CreateFrom(
                CreateDestinationLibraryDataSnapshot(data)
            );
        }

        /// <summary>
        /// Stages the library row and all its destinations as inserts; both become visible to the
        /// lookups here through the change tracker and DestinationSet.Local.
        /// </summary>
        public virtual void Create(DestinationLibrary data) {
            if(data == null) {
                throw new ArgumentNullException(nameof(data));
            }

            DestinationLibrarySnapshot snapshot = data.GetSnapshot();
            Context.DestinationLibrarySet.Add(DataHelper.GetData(snapshot));

            CreateDestinations(data.Id, snapshot);
        }

        /// <summary>
        /// Throws ArgumentException if the stored row belongs to a different proposal, so an update
        /// cannot move a library to another proposal.
        /// </summary>
        public virtual void Update(DestinationLibrary data) {
            if(data == null) {
                throw new ArgumentNullException(nameof(data));
            }

            // Uses the Added-aware lookup, so a library created earlier in the same unit of work
            // can be updated before saving.
            DestinationLibraryData destinationLibrary = GetDestinationLibraryData((Guid)data.Id);
            if(destinationLibrary.ProposalId != (Guid)data.Proposal) {
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }

            DestinationLibrarySnapshot snapshot = data.GetSnapshot();

            // LastSync is the only library column copied from the snapshot; the rest of the change
            // lives in the destination rows.
            UpdateDestinations(data.Id, snapshot);

            destinationLibrary.LastSync = snapshot.LastSync;
            // Update is skipped for a row still pending insertion, so it stays queued as an
            // insert.
            if(Context.Entry(destinationLibrary).State != EntityState.Added) {
                Context.DestinationLibrarySet.Update(destinationLibrary);
            }
        }

        /// <summary>
        /// Single throws if no row has this id, and the proposal check works as in Update.
        /// </summary>
        public virtual void Delete(DestinationLibrary data) {
            if(data == null) {
                throw new ArgumentNullException(nameof(data));
            }

            DestinationLibraryData destinationLibrary = Context.DestinationLibrarySet.Single(d => d.Id == data.Id.Value);
            if(destinationLibrary.ProposalId != (Guid)data.Proposal) {
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));
            }

            Context.DestinationLibrarySet.Remove(destinationLibrary);
        }

        private DestinationLibraryData GetDestinationLibraryData(Guid libraryId) {
            return Context.DestinationLibrarySet.SingleOrDefault(d => d.Id == libraryId)
                ?? Context.ChangeTracker
                    .Entries<DestinationLibraryData>()
                    .SingleOrDefault(d => d.State == EntityState.Added && d.Entity.Id == libraryId)
                    ?.Entity;
        }

        /// <summary>
        /// Conflicted rows go to ConflictedDestinations and the rest go to Destinations, so each
        /// destination row lands in exactly one of the two lists.
        /// </summary>
        private DestinationLibrarySnapshot CreateDestinationLibraryDataSnapshot(DestinationLibraryData destinationLibrary) {
            DestinationLibrarySnapshot snapshot = DataHelper.GetSnapshot(destinationLibrary);

            List<DestinationData> destinations = GetDestinations(destinationLibrary.Id);
            snapshot.Destinations = destinations
                .Where(d => !d.Conflicted)
                .Select(d => DataHelper.GetSnapshot(d))
                .ToList();
            snapshot.ConflictedDestinations = destinations
                .Where(d => d.Conflicted)
                .Select(d => DataHelper.GetSnapshot(d))
                .ToList();

            return snapshot;
        }

        /// <summary>
        /// Merges tracked entities, including unsaved ones, with the database rows for the library.
        /// The comparer matches on Id and library id.
        /// </summary>
        private List<DestinationData> GetDestinations(Guid destinationLibraryId) {
            return Context.DestinationSet.Local
                .Where(d => d.DestinationLibraryId == destinationLibraryId)
                .Union(Context.DestinationSet.Where(d => d.DestinationLibraryId == destinationLibraryId), new DestinationDataComparer())
                .ToList();
        }

        /// <summary>
        /// Either list may be null. Rows from ConflictedDestinations are flagged Conflicted = true,
        /// and the others keep the flag that GetData gives them.
        /// </summary>
        private void CreateDestinations(EntityId destinationLibraryId, DestinationLibrarySnapshot snapshot) {
            if(snapshot.Destinations == null && snapshot.ConflictedDestinations == null) {
                return;
            }

            List<DestinationData> destinations = (snapshot.Destinations ?? Enumerable.Empty<DestinationSnapshot>()).Select(d => {
                    DestinationData destination = DataHelper.GetData(d);
                    destination.DestinationLibraryId = (Guid)destinationLibraryId;
                    return destination;
                }).ToList();

            if(snapshot.ConflictedDestinations != null) {
                destinations.AddRange(
                    snapshot.ConflictedDestinations.Select(d => {
                        DestinationData destination = DataHelper.GetData(d);
                        destination.DestinationLibraryId = (Guid)destinationLibraryId;
                        destination.Conflicted = true;
                        return destination;
                    })
                );
            }

            Context.DestinationSet.AddRange(destinations);
        }

        /// <summary>
        /// Reconciles stored rows with the snapshot. Example: stored A, B, C and a snapshot with
        /// Destinations [A, D] and Conflicted [B] gives: A updated if Map returns true or it was
        /// conflicted, D added, B updated if Map returns true or it was not yet conflicted, and C
        /// removed.
        /// </summary>
        private void UpdateDestinations(EntityId libraryId, DestinationLibrarySnapshot snapshot) {
            // Starts as every known destination of the library. Each row matched by the snapshot
            // is taken out, so whatever is left must be deleted. ToDictionary throws if two merged
            // rows share an Id.
            Dictionary<Guid, DestinationData> removeDestinations = Context.DestinationSet.Local
                .Where(d => d.DestinationLibraryId == libraryId.Value)
                .Union(Context.DestinationSet.Where(d => d.DestinationLibraryId == libraryId.Value), new DestinationDataComparer())
                .ToDictionary(d => d.Id);

            var addDestinations = new List<DestinationData>();
            var updateDestinations = new List<DestinationData>();
            // Unlike CreateDestinations, this expects both snapshot lists to be non-null, since
            // foreach over null throws.
            foreach(DestinationSnapshot destinationSnapshot in snapshot.Destinations) {
                DestinationData destination;
                if(removeDestinations.TryGetValue(destinationSnapshot.Id, out destination)) {
                    // An update is queued when Map returns true or when the row was conflicted and
                    // must now be cleared.
                    if(DataHelper.Map(destination, destinationSnapshot) || destination.Conflicted) {
                        destination.Conflicted = false;
                        updateDestinations.Add(destination);
                    }
                    // Removing the matched id keeps the row out of the final delete set.
                    removeDestinations.Remove(destinationSnapshot.Id);
                } else {
                    destination = DataHelper.GetData(destinationSnapshot);
                    destination.DestinationLibraryId = libraryId.Value;
                    addDestinations.Add(destination);
                }
            }

            foreach(DestinationSnapshot destinationSnapshot in snapshot.ConflictedDestinations) {
                DestinationData destination;
                if(removeDestinations.TryGetValue(destinationSnapshot.Id, out destination)) {
                    // This mirrors the loop above, but here the row must end up flagged
                    // Conflicted.
                    if(DataHelper.Map(destination, destinationSnapshot) || !destination.Conflicted) {
                        destination.Conflicted = true;
                        updateDestinations.Add(destination);
                    }
                    removeDestinations.Remove(destinationSnapshot.Id);
                } else {
                    destination = DataHelper.GetData(destinationSnapshot);
                    destination.DestinationLibraryId = libraryId.Value;
                    destination.Conflicted = true;
                    addDestinations.Add(destination);
                }
            }

            if(addDestinations.Count > 0) {
                Context.DestinationSet.AddRange(addDestinations);
            }

            if(updateDestinations.Count > 0) {
                // Rows still pending insertion are left in the Added state instead of being passed
                // to UpdateRange.
                Context.DestinationSet.UpdateRange(updateDestinations.Where(d => Context.Entry(d).State != EntityState.Added));
            }

            if(removeDestinations.Count > 0) {
                Context.DestinationSet.RemoveRange(removeDestinations.Values);
            }
        }

        /// <summary>
        /// Defines equality for the Union calls as the same Id within the same library.
        /// </summary>
        private class DestinationDataComparer : IEqualityComparer<DestinationData> {
            public bool Equals(DestinationData x, DestinationData y) {
                if(ReferenceEquals(x, y)) {
                    return true;
                }

                if(x == null || y == null) {
                    return false;
                }

                return x.Id == y.Id && x.DestinationLibraryId == y.DestinationLibraryId;
            }

            /// <summary>
            /// The hash comes from the object itself, not from Id, so Union checks Equals only for
            /// rows whose hashes already match.
            /// </summary>
            public int GetHashCode(DestinationData obj) {
                return obj.GetHashCode();
            }
        }
    }
}
