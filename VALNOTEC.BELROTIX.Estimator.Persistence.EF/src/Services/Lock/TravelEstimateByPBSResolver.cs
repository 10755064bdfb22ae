/*
 * Gets related travel-estimate entries for the containers from the context's
 * LoadTravelEstimatesByBillingBasisAsync. It then groups them by Root, so each container gets the
 * Related values whose Root equals its Guid.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public sealed class TravelEstimateByPBSResolver : IRelatedAggregateResolver
    {
        public async Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context,
            params EntityId[] containers)
        {
            var filter = containers.Select(c => c.Value).ToArray();
            // The whole filter goes in one call, so one load serves every container.
            var data = await context.LoadTravelEstimatesByBillingBasisAsync(filter);
            var result = new RelatedAggregateCollection();
            foreach (var container in containers)
            {
                // A container whose Guid matches no entry's Root still gets an entry, with an
                // empty sequence.
                result.Add(container, data.Where(d => d.Root == (Guid) container).Select(d => d.Related));
            }
            return result;
        }
    }
}
