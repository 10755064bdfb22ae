/*
 * Finds resource estimate locks for a set of breakdown items and groups them by item. An estimate
 * reaches its item only through its task, so the projection reads the item id two steps away,
 * first the estimate and then its task. The rest follows the same query-then-group pattern as the
 * alias resolver.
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
    public sealed class ResourceEstimateByPBSResolver : IRelatedAggregateResolver
    {
        /// <summary>
        /// Rows are matched to containers by raw id value, and a container with no estimate locks
        /// is still passed to Add, with an empty sequence.
        /// </summary>
        public async Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context, params EntityId[] containers)
        {
            var all = containers.Select(c => c.Value).ToArray();
            var rawResult =
                await context
                    .ResourceEstimateLockSet
                    .Include(rel => rel.ResourceEstimateData)
                        .ThenInclude(r => r.Task)
                    .Select(rel  =>
                        new {
                             rel.ResourceEstimateData.Task.ProposalBreakdownStructureId
                            ,rel.LockId
                            ,AggregateType = LockAggregateType.ResourceEstimate
                        })
                    .Where(c => all.Contains(c.ProposalBreakdownStructureId))
                    .Select(c => new { Root = c.ProposalBreakdownStructureId, Related = new KeyValuePair<EntityId, LockAggregateType>((EntityId)c.LockId, c.AggregateType) } )
                   .ToArrayAsync();

            RelatedAggregateCollection result = new RelatedAggregateCollection();
            foreach (var container in containers)
            {
                // Each pair holds the lock id cast to EntityId as its key and the kind as its
                // value, so every pair this resolver emits carries ResourceEstimate.
                result.Add(container, rawResult.Where(d => d.Root == container.Value).Select(d => d.Related));
            }
            
            return result;
        }
    }
}
