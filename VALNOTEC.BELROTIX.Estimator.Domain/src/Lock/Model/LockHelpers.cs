/*
 * Maps an aggregate root to the kind it is locked as: PBS structures, tasks, resource aliases and
 * resource estimates each map to a kind, and every other type gives null.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public static class LockHelpers
    {
        public static class AggregateType
        {
            public static LockAggregateType? GetType(AggregateRoot aggregate)
            {
                // The runtime type is compared by exact equality, so a subclass of a mapped type
                // yields null.
                return GetType(aggregate.GetType());
            }

            public static LockAggregateType? GetType(Type type)
            {
                if (type == typeof(ProposalBreakdownStructure))
                    return LockAggregateType.PBS;
                if (type == typeof(Task))
                    return LockAggregateType.Task;
                if (type == typeof(ResourceAlias))
                    return LockAggregateType.Alias;
                if (type == typeof(ResourceEstimate))
                    return LockAggregateType.ResourceEstimate;

                // Null marks a type that has no lock kind, for example EntityLock itself.
                return null;
            }
        }
    }
}
