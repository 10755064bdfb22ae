/*
 * Finds task locks for a set of breakdown items and groups them by item, reading each task lock
 * row's task to learn its item id. One query covers all requested item ids, and the materialized
 * rows are split per container in memory.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public sealed class TaskByPBSResolver : IRelatedAggregateResolver
    {
        /// <summary>
        /// No Distinct is applied, unlike the task lock query in ResolveLocksToPromoteService, so
        /// one lock covering two tasks of the same item appears twice under that item.
        /// </summary>
        public async Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context, params EntityId[] containers)
        {
            var all = containers.Select(c => c.Value).ToArray();
            var rawResult =
                await context
                    .TaskLockSet
                    .Include(l => l.TaskData)
                    .Select(t  =>
                        new {
                             t.TaskData.ProposalBreakdownStructureId
                            ,t.LockId
                            ,AggregateType = LockAggregateType.Task
                        })
                    .Where(c => all.Contains(c.ProposalBreakdownStructureId))
                    .Select(c => new { Root = c.ProposalBreakdownStructureId, Related = new KeyValuePair<EntityId, LockAggregateType>((EntityId)c.LockId, c.AggregateType) } )
                   .ToArrayAsync();

            RelatedAggregateCollection result = new RelatedAggregateCollection();
            foreach (var container in containers)
            {
                // An empty containers array gives an empty filter, no rows and no Add calls.
                result.Add(container, rawResult.Where(d => d.Root == container.Value).Select(d => d.Related));
            }
            
            return result;
        }
    }
}
