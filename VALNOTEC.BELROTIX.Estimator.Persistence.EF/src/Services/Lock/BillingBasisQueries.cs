using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    /// <summary>
    /// The locks of the trips and travel estimates under breakdown structure elements (their
    /// billing basis), each with the element it belongs to.
    /// </summary>
    public static class BillingBasisQueries
    {
        public static async Task<RelatedAggregateEntry<Guid, KeyValuePair<EntityId, LockAggregateType>>[]> LoadTripsByBillingBasisAsync(
            this EstimatorDatabaseContext context, Guid[] containers)
        {
            var rows = await context.TravelLockSet
                .Where(l => containers.Contains(l.TravelData.ProposalBreakdownStructureId))
                .Select(l => new { Root = l.TravelData.ProposalBreakdownStructureId, l.LockId })
                .ToArrayAsync();

            return rows
                .Select(r => new RelatedAggregateEntry<Guid, KeyValuePair<EntityId, LockAggregateType>>(r.Root,
                    new KeyValuePair<EntityId, LockAggregateType>((EntityId)r.LockId, LockAggregateType.Trip)))
                .ToArray();
        }

        public static async Task<RelatedAggregateEntry<Guid, KeyValuePair<EntityId, LockAggregateType>>[]> LoadTravelEstimatesByBillingBasisAsync(
            this EstimatorDatabaseContext context, Guid[] containers)
        {
            var rows = await context.TravelEstimateLockSet
                .Where(l => containers.Contains(l.TravelEstimateData.Task.ProposalBreakdownStructureId))
                .Select(l => new { Root = l.TravelEstimateData.Task.ProposalBreakdownStructureId, l.LockId })
                .ToArrayAsync();

            return rows
                .Select(r => new RelatedAggregateEntry<Guid, KeyValuePair<EntityId, LockAggregateType>>(r.Root,
                    new KeyValuePair<EntityId, LockAggregateType>((EntityId)r.LockId, LockAggregateType.TravelEstimate)))
                .ToArray();
        }
    }
}
