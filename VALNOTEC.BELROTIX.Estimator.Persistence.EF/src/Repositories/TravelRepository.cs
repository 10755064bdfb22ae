/*
 * Finds which travels of a proposal are touched by a change by combining entities modified in the
 * EF change tracker with rows read from the database. Travel ids and travel expense ids are each
 * gathered in two passes, tracked entries first and stored rows second, with ExtendedFilter
 * deciding each candidate. The expense ids are then mapped back to their travels. A second method
 * answers, from tracked estimates alone, whether pending changes use a given curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class TravelRepository : BaseContextProvider, ITravelRepository, IRepository, IRepository<Travel>
    {
        public async Task<IEnumerable<EntityId>> TryExtendAsync(
          EntityId proposal,
          IEnumerable<EntityId> conflictedIds,
          EntityId sourceId)
        {
            // Pass one reads unsaved state: only tracked travels in Modified state for this
            // proposal count. No previously found ids are given to the filter yet.
            var localIds = Context.ChangeTracker.Entries<TravelData>()
                .Where(e => e.State == EntityState.Modified
                    && e.Entity.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                    && ExtendedFilter(e.Entity.Id, e.Entity.RateBandId, conflictedIds, null, sourceId))
                .Select(e => e.Entity.Id)
                .ToList();

            // Pass two reads stored travels of the proposal, projecting only id and rate band.
            // localIds goes to the filter as the ids already found.
            var travels = await Context.Set<TravelData>()
                .Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .Select(e => new
                {
                    e.Id,
                    e.RateBandId,
                })
                .ToArrayAsync();

            // This query is deferred, so ExtendedFilter runs again each time the sequence is
            // enumerated: once when building extendedIds and again wherever the expense filter
            // enumerates it.
            IEnumerable<Guid> rateBandIds = travels
                .Where(e => ExtendedFilter(e.Id, e.RateBandId, conflictedIds, localIds, sourceId))
                .Select(e => e.Id);

            var extendedIds = localIds.Concat(rateBandIds).ToList();

            // Expense pass one mirrors the travel pass, using modified tracked expenses and
            // passing the stored travel ids selected above to the filter.
            var localExpenseIds = Context.ChangeTracker.Entries<TravelExpenseData>()
                .Where(e => e.State == EntityState.Modified
                    && e.Entity.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                    && ExtendedFilter(e.Entity.TravelExpenseId, e.Entity.RateBandId, conflictedIds, rateBandIds, sourceId))
                .Select(e => e.Entity.TravelExpenseId)
                .ToList();

            var expenses = await Context.Set<TravelExpenseData>()
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .Select(e => new
                {
                    e.TravelExpenseId,
                    e.RateBandId,
                })
                .ToArrayAsync();

            var expenseIds = localExpenseIds
                .Concat(expenses
                    .Where(e => ExtendedFilter(e.TravelExpenseId, e.RateBandId, conflictedIds, localExpenseIds, sourceId))
                    .Select(e => e.TravelExpenseId))
                .ToList();

            // Each collected expense id is mapped to its parent travel through the database, and
            // EF translates Contains into an IN list. An empty expenseIds yields no travel ids,
            // and several expenses of one travel yield that travel repeatedly.
            var expenseTravelIds = await Context.Set<TravelExpenseData>()
                .Where(e => expenseIds.Contains(e.TravelExpenseId))
                .Select(e => e.TravelId)
                .ToListAsync();

            // Distinct removes a travel found both directly and through its expenses.
            return extendedIds
                .Concat(expenseTravelIds)
                .Distinct()
                .Select(t => new EntityId(t))
                .ToList();
        }

        /// <summary>
        /// Returns id unchanged when any tracked travel estimate being added, modified or deleted
        /// uses the given curve, otherwise null. Only the change tracker is read, never the database.
        /// </summary>
        public Task<EntityId?> TryExtendWithDifferentCurve(EntityId id, EntityId curve)
        {
            // The null check lets CurveId.Value be read without throwing for estimates that have
            // no curve.
            var changedCurveIds = Context.ChangeTracker.Entries<TravelEstimateData>()
                .Where(e => (e.State == EntityState.Added || e.State == EntityState.Modified || e.State == EntityState.Deleted)
                    && e.Entity.CurveId != null)
                .Select(e => e.Entity.CurveId.Value);

            // Any stops at the first match. curve is converted to Guid so it can be compared with
            // the tracked curve ids.
            if (changedCurveIds.Any(curveId => curveId == (Guid)curve))
            {
                return Task.FromResult<EntityId?>(id);
            }

            // Reached when no pending estimate change uses the curve.
            return Task.FromResult<EntityId?>(null);
        }
    }
}
