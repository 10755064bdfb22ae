/*
 * Maps a lock aggregate type to the resolver that knows which table holds that type's lock rows.
 * Each call returns a new resolver instance, so callers can pick a resolver per type and then call
 * ResolveLocksAsync with entity ids and a database context.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Data.Lock;
    using System;
    
    public static class LockDataResolverHelpers
    {
        public static ILockDataResolver GetResolver(LockAggregateType type)
        {
            switch (type)
            {
                case LockAggregateType.Proposal:
                    return new ProposalDataResolver();
                case LockAggregateType.PBS:
                    return new PBSDataResolver();
                case LockAggregateType.Task:
                    return new TaskDataResolver();
                case LockAggregateType.Alias:
                    return new ResourceAliasDataResolver();
                case LockAggregateType.ResourceEstimate:
                    return new ResourceEstimateDataResolver();
                case LockAggregateType.Trip:
                    return new TripDataResolver();
                case LockAggregateType.TravelEstimate:
                    return new TravelEstimateDataResolver();
                // Any type value outside the seven listed cases throws, so a new LockAggregateType
                // needs a case here before it can be resolved.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
