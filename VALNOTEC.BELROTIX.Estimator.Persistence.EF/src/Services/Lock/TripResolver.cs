/*
 * Collects, for each given container id, the trips of travel estimates that were added to the
 * context but not yet saved. Only change-tracker entries in the Added state are read, and no
 * database query is made. Each matching estimate's TravelId is recorded as a Trip aggregate under
 * its TaskId, and the pairs are then grouped per container in the order the containers were
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public sealed class TripResolver : IRelatedAggregateResolver
    {
        public async Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context, params EntityId[] containers)
        {
            Guid[] filter = containers.Select(c => c.Value).ToArray();

            // Each pair keys the estimate's TaskId to its TravelId tagged as a Trip.
            KeyValuePair<Guid, KeyValuePair<EntityId, LockAggregateType>>[] collection =
                context.ChangeTracker.Entries<TravelEstimateData>()
                    .Where(a => a.State == EntityState.Added && filter.Contains(a.Entity.TaskId))
                    .Select(a => new KeyValuePair<Guid, KeyValuePair<EntityId, LockAggregateType>>(a.Entity.TaskId,
                        new KeyValuePair<EntityId, LockAggregateType>((EntityId)a.Entity.TravelId, LockAggregateType.Trip)))
                        .ToArray();

            // Containers are checked in the order given, and each with added travel estimates gets
            // the trips of those estimates.
            var result = new RelatedAggregateCollection();
            foreach (EntityId container in containers)
            {
                // Example: two added estimates with TaskId X give two trip entries for container
                // X, and a container with none is not added.
                KeyValuePair<Guid, KeyValuePair<EntityId, LockAggregateType>>[] items = collection.Where(d => d.Key == (Guid)container).ToArray();

                if (items.Any())
                {
                    result.Add(container, items.Select(d => d.Value));
                }
            }

            // When no container matches, the collection is empty.
            return result;
        }
    }
}
