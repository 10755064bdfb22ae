/*
 * Maps each container id to the resource aliases of resource estimates added to the context but
 * not yet saved, each tagged LockAggregateType.Alias. Only the change tracker is read, so no query
 * runs and stored rows are ignored.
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
    public sealed class ResourceAliasResolver : IRelatedAggregateResolver
    {
        public async Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context,
            params EntityId[] containers)
        {
            var filter = containers.Select(c => c.Value).ToArray();
            // Task.FromResult wraps a synchronous scan of the tracker, and ToArray runs it once.
            // The per-container filtering below then reuses that array instead of scanning the
            // tracker again.
            var data = await Task.FromResult(context.ChangeTracker.Entries<ResourceEstimateData>()
                .Where(a => a.State == EntityState.Added && filter.Contains(a.Entity.TaskId))
                .Select(a => new RelatedAggregateEntry<Guid, KeyValuePair<EntityId, LockAggregateType>>(a.Entity.TaskId,
                    new KeyValuePair<EntityId, LockAggregateType>((EntityId) a.Entity.ResourceAliasId, LockAggregateType.Alias)))
                .ToArray());
            var result = new RelatedAggregateCollection();
            // Every container gets an entry even without matches. With containers A and B and two
            // added estimates under A, A maps to two pairs and B to an empty sequence.
            foreach (var container in containers)
            {
                result.Add(container, data.Where(d => d.Root == (Guid) container).Select(d => d.Related));
            }
            return result;
        }
    }
}
