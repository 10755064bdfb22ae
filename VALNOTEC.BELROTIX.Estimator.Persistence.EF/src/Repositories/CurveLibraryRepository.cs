/*
 * Maps curve libraries and their curves between the domain model and the Entity Framework context.
 * Reads build a CurveLibrarySnapshot from the library row plus its curve rows, split by the
 * Conflicted flag, and pass it to CurveLibrary.Factory. Writes go the other way: the domain
 * snapshot becomes data rows that are added, updated or removed in the shared context, which none
 * of these methods saves. Some lookups also search entries tracked as Added, so a library created
 * earlier in the same context can be found before it is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class CurveLibraryRepository : BaseContextProvider, ICurveLibraryRepository
    {
        #region Construction
        public CurveLibraryRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }
        #endregion

        #region ICurveLibraryRepository implementation

        public virtual async Task<CurveLibrary> FindByAsync(EntityId id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            // This query reaches only the database, so a library still pending insertion is not
            // returned, unlike in FindByProposalAsync.
            CurveLibraryData curveLibrary = await Context.CurveLibrarySet
                .SingleOrDefaultAsync(c => c.Id == id.Value);

            if (curveLibrary == null)
                return null;

            return CurveLibrary.Factory.CreateFrom(CreateCurveLibraryDataSnapshot(curveLibrary));
        }

        public virtual async Task<CurveLibrary> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
                throw new ArgumentNullException(nameof(proposalId));

            // SingleOrDefaultAsync throws if more than one stored library has this proposal, so at
            // most one library per proposal is assumed.
            CurveLibraryData curveLibrary = await Context.CurveLibrarySet
                .SingleOrDefaultAsync(c => c.ProposalId == proposalId.Value);
            if (curveLibrary == null)
            {
                // Falls back to libraries added in this context but not yet saved, which the
                // database query cannot see.
                curveLibrary = Context.ChangeTracker.Entries<CurveLibraryData>()
                    .SingleOrDefault(c => c.State == EntityState.Added && c.Entity.ProposalId == proposalId.Value)?.Entity;
                if (curveLibrary == null)
                    return null;
            }

            return CurveLibrary.Factory.CreateFrom(CreateCurveLibraryDataSnapshot(curveLibrary));
        }

        public virtual void Create(CurveLibrary data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // The snapshot is taken once and feeds both the library row and its curve rows, so
            // both reflect the same state.
            CurveLibrarySnapshot snapshot = data.GetSnapshot();
            Context.CurveLibrarySet.Add(DataHelper.GetData(snapshot));

            CreateCurves(data.Id, snapshot);
        }

        public virtual void Update(CurveLibrary data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // Resolves saved rows and pending inserts alike, so Update also works right after
            // Create on the same context.
            CurveLibraryData curveLibrary = GetCurveLibraryData(data.Id);
            // The owning proposal may not change through Update; a mismatch throws before any
            // curve is touched.
            if (curveLibrary.ProposalId != data.Proposal)
                throw new ArgumentException("Invalid argument", nameof(data.Proposal));

            CurveLibrarySnapshot snapshot = data.GetSnapshot();
            // Curves are synced first; LastSync is the only value copied onto the library row
            // itself.
            UpdateCurves(data.Id, snapshot);
            curveLibrary.LastSync = snapshot.LastSync;
            // An entity still in Added state is left alone so it is inserted rather than updated
            // when the context is saved.
            if (Context.Entry(curveLibrary).State != EntityState.Added)
                Context.CurveLibrarySet.Update(curveLibrary);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Synchronous counterpart of the FindByProposalAsync lookup, keyed by library id; returns
        /// null when neither the database nor the tracker has it.
        /// </summary>
        private CurveLibraryData GetCurveLibraryData(Guid libraryId)
        {
            CurveLibraryData curveLibrary = Context.CurveLibrarySet
                .SingleOrDefault(c => c.Id == libraryId);
            if (curveLibrary == null)
                curveLibrary = Context.ChangeTracker.Entries<CurveLibraryData>()
                    .SingleOrDefault(c => c.State == EntityState.Added && c.Entity.Id == libraryId)?.Entity;
            return curveLibrary;
        }

        private CurveLibrarySnapshot CreateCurveLibraryDataSnapshot(CurveLibraryData curveLibrary)
        {
            CurveLibrarySnapshot snapshot = DataHelper.GetSnapshot(curveLibrary);

            var curves = GetCurves(curveLibrary.Id);
            // The merged curve rows are split by the Conflicted flag, so each curve lands in
            // exactly one of the two snapshot lists.
            snapshot.Curves = curves.Where(c => !c.Conflicted).Select(c => DataHelper.GetSnapshot(c)).ToList();
            snapshot.ConflictedCurves = curves.Where(c => c.Conflicted).Select(c => DataHelper.GetSnapshot(c)).ToList();

            return snapshot;
        }

        /// <summary>
        /// Counts two curve rows as equal when both Id and CurveLibraryId match, so tracked and
        /// queried copies can be merged without duplicates.
        /// </summary>
        private class CurveDataComparer : IEqualityComparer<CurveData>
        {
            public bool Equals(CurveData x, CurveData y)
            {
                if (ReferenceEquals(x, y))
                    return true;

                if (x == null || y == null)
                    return false;

                return x.Id == y.Id && x.CurveLibraryId == y.CurveLibraryId;
            }

            public int GetHashCode(CurveData obj)
                => obj.GetHashCode();
        }

        private List<CurveData> GetCurves(Guid curveLibraryId)
        {
            // Local holds tracked rows, including unsaved additions, and the database query adds
            // stored rows. Union keeps the first instance it sees, so a tracked row is preferred
            // over its queried twin.
            var items = Context.CurveSet.Local.Where(c => c.CurveLibraryId == curveLibraryId)
                .Union(Context.CurveSet.Where(c => c.CurveLibraryId == curveLibraryId), new CurveDataComparer());
            
            return items.ToList();
        }

        private void CreateCurves(EntityId curveLibraryId, CurveLibrarySnapshot snapshot)
        {
            if (snapshot.Curves == null && snapshot.ConflictedCurves == null)
                return;

            // Every row is tied to the new library's id. Conflicted curves are also flagged, so
            // later reads put them back into ConflictedCurves.
            List<CurveData> curves = snapshot.Curves.Select(c =>
            {
                CurveData data = DataHelper.GetData(c);
                data.CurveLibraryId = curveLibraryId;
                return data;
            }).ToList();

            curves.AddRange(snapshot.ConflictedCurves.Select(c => {
                CurveData data = DataHelper.GetData(c);
                data.CurveLibraryId = curveLibraryId;
                data.Conflicted = true;
                return data;
            }));

            Context.CurveSet.AddRange(curves);
        }

        private void UpdateCurves(EntityId libraryId, CurveLibrarySnapshot snapshot)
        {
            // Same merge as GetCurves, keyed by Id. Entries still in this dictionary after both
            // loops had no match in the snapshot and are removed at the end.
            var currentCurves = Context.CurveSet.Local.Where(c => c.CurveLibraryId == libraryId.Value)
                .Union(Context.CurveSet.Where(c => c.CurveLibraryId == libraryId.Value), new CurveDataComparer())
                .ToDictionary(d => d.Id, d => d);

            List<CurveData> curvesCreated = new List<CurveData>();
            List<CurveData> curvesModified = new List<CurveData>();

            foreach (CurveSnapshot curveData in snapshot.Curves)
            {
                if (currentCurves.TryGetValue(curveData.Id, out CurveData curve))
                {
                    // Map is the left operand, so it always runs and copies the snapshot values. A
                    // curve leaving the conflicted list counts as modified even when Map returns
                    // false.
                    if (DataHelper.Map(curve, curveData) || curve.Conflicted)
                    {
                        curve.Conflicted = false;
                        curvesModified.Add(curve);
                    }
                    // Removing the matched entry keeps this curve out of the deletions below.
                    currentCurves.Remove(curveData.Id);
                }
                else
                {
                    // create
                    curve = DataHelper.GetData(curveData);
                    curve.CurveLibraryId = libraryId.Value;
                    curvesCreated.Add(curve);
                }
            }

            // Example: stored A, B (conflicted) and C, with Curves [A, B] and ConflictedCurves
            // [D]. B has its flag cleared and is modified, D is created with Conflicted set, C is
            // removed, and A is modified only if Map returns true.
            foreach (CurveSnapshot curveData in snapshot.ConflictedCurves)
            {
                if (currentCurves.TryGetValue(curveData.Id, out CurveData curve))
                {
                    // Mirror of the check above: a curve newly moving into the conflicted list is
                    // marked modified.
                    if (DataHelper.Map(curve, curveData) || !curve.Conflicted)
                    {
                        curve.Conflicted = true;
                        curvesModified.Add(curve);
                    }
                    currentCurves.Remove(curveData.Id);
                }
                else
                {
                    // create
                    curve = DataHelper.GetData(curveData);
                    curve.CurveLibraryId = libraryId.Value;
                    curve.Conflicted = true;
                    curvesCreated.Add(curve);
                }
            }

            if (curvesCreated.Count > 0)
                Context.CurveSet.AddRange(curvesCreated);
            // Rows added earlier in this context are skipped, so they stay pending inserts.
            if (curvesModified.Count > 0)
                Context.CurveSet.UpdateRange(curvesModified.Where(c => Context.Entry(c).State != EntityState.Added));
            // A curve missing from both snapshot lists is deleted.
            if (currentCurves.Count > 0)
                Context.CurveSet.RemoveRange(currentCurves.Values);
        }

        #endregion

        /// <summary>
        /// Throws when no stored row has this id, or when it belongs to another proposal.
        /// </summary>
        public virtual void Delete(CurveLibrary library)
        {
            if (library == null)
            {
                throw new ArgumentNullException(nameof(library));
            }

            // Unlike the other lookups, this one checks only the database, so a library that was
            // only added in this context makes Single throw.
            var data = Context.CurveLibrarySet.Single(i => i.Id == library.Id.Value);
            if (data.ProposalId != library.Proposal.Value)
            {
                throw new ArgumentException("Invalid argument", nameof(library.Proposal));
            }

            // Only the library row is removed here; this method does not touch curve rows.
            Context.CurveLibrarySet.Remove(data);
        }
    }
}
