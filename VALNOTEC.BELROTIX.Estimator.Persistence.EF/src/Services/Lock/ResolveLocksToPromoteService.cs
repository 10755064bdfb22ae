/*
 * Turns a set of breakdown items into the domain locks that hold any of their tasks. A first query
 * collects the distinct lock ids from task lock rows whose task belongs to one of the given items.
 * A second query loads those lock rows together with their six locked-object collections and their
 * user. Each loaded row is then rebuilt as a domain lock from a snapshot, and the second query is
 * skipped when the first finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public sealed class ResolveLocksToPromoteService : BaseContextProvider, IResolveLocksToPromoteService
    {
        public ResolveLocksToPromoteService(EstimatorDatabaseContext context)
            :base(context)
        {
        }

        /// <summary>
        /// Only task lock rows are searched, so an item whose locks cover only other kinds of
        /// object yields nothing here. With no arguments the filter is empty and the first query
        /// matches no rows.
        /// </summary>
        public async Task<IEnumerable<EntityLock>> ResolveFromAsync(params ProposalBreakdownStructure[] collection)
        {
            var filter = collection.Select(p => p.Id.Value).ToArray();
            // Several task rows can share one lock, and Distinct keeps each lock id once, so the
            // count checked below counts locks rather than task rows; for example, task rows
            // pointing at locks 7, 7 and 9 give two ids.
            var promoteLocks =
                await Context.TaskLockSet.Include(t => t.TaskData)
                    .Where(t => filter.Contains(t.TaskData.ProposalBreakdownStructureId))
                    .Select(t => t.LockId)
                    .Distinct()
                    .ToArrayAsync();

            if (promoteLocks.Length == 0)
            {
                return Array.Empty<EntityLock>();
            }

            // Sized from the distinct id count; the count check below runs before any slot is
            // filled.
            EntityLock[] locksToPromote = new EntityLock[promoteLocks.Length];

            var locksToPromoteData = await Context.EntityLockSet
                .Include(l => l.PBSLockObjects)
                .Include(l => l.TaskLockObjects)
                .Include(l => l.ResourceAliasLockObjects)
                .Include(l => l.ResourceEstimateLockObjects)
                .Include(l => l.TravelLockObjects)
                .Include(l => l.TravelEstimateLockObjects)
                .Include(l => l.User)
                .Where(l => promoteLocks.Contains(l.Id))
                .ToArrayAsync();
            
            // A lock id with no matching lock row makes the counts differ. That case fails the
            // whole call rather than promoting a partial set.
            if (promoteLocks.Length != locksToPromoteData.Length)
            {
                throw new InvalidOperationException("Invalid locks to promote");
            }

            for (int i = 0; i < locksToPromoteData.Length; i++)
            {
                // Slots follow the order in which the database returned the rows, which need not
                // match the order of the ids in promoteLocks.
                locksToPromote[i] =
                    EntityLock.Factory.Load(DataHelper.GetSnapshot(locksToPromoteData[i]));
            }

            return locksToPromote;
        }
    }
}
