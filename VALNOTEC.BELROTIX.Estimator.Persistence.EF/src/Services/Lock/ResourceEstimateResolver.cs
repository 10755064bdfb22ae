/*
 * Maps each container id to the ids of resource estimates added to the context but not yet saved,
 * each tagged LockAggregateType.ResourceEstimate. It reads only tracked entries in the Added
 * state, so estimates already in the database are not reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public sealed class ResourceEstimateResolver : IRelatedAggregateResolver
    {
        public async Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context,
            params EntityId[] containers)
        {
            // These raw container values are matched against each tracked estimate's TaskId.
            var filter = containers.Select(c => c.Value).ToArray();
            // ToArray runs the tracker scan once, so the loop below filters an in-memory array.
            var data = await Task.FromResult(context.ChangeTracker.Entries<ResourceEstimateData>()
                .Where(r => r.State == EntityState.Added && filter.Contains(r.Entity.TaskId))
                .Select(r => new RelatedAggregateEntry<Guid, KeyValuePair<EntityId, LockAggregateType>>(r.Entity.TaskId,
                    new KeyValuePair<EntityId, LockAggregateType>((EntityId) r.Entity.Id, LockAggregateType.ResourceEstimate)))
                .ToArray());
            var result = new RelatedAggregateCollection();
            foreach (var container in containers)
            {
                // The Where/Select is deferred, so each container's sequence is evaluated from the
                // array only when read.
                result.Add(container, data.Where(d => d.Root == (Guid) container).Select(d => d.Related));
            }
            return result;
        }
    }
}
