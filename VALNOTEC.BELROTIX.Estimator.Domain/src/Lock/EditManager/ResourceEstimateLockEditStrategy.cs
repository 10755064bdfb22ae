/*
 * Applies the standard aggregate lock-edit rules to resource estimates, overriding only which lock
 * type is searched.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager {
    public sealed class ResourceEstimateLockEditStrategy : StandardAggregateLockEditStrategy<ResourceEstimate> {
        public ResourceEstimateLockEditStrategy(IServiceProvider provider) : base(provider) {}

        protected override LockAggregateType GetLockSearchType() {
            // Edits search resource-estimate locks, whereas the create strategy searches Task
            // locks by the estimate's task id.
            return LockAggregateType.ResourceEstimate;
        }

    }
}
