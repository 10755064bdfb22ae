using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Existing aggregates are looked up by their own id; a lock held by another user blocks the
    /// edit, while the user holding the lock may still edit.
    /// </summary>
    public abstract class StandardAggregateLockEditStrategy<TAggregate> : LockEditStrategy<TAggregate>
        where TAggregate : AggregateRoot
    {
        protected StandardAggregateLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override EntityId[] GetLockSearchParameters(params TAggregate[] aggregates)
        {
            return aggregates.Select(a => a.Id).ToArray();
        }

        protected override EntityId GetLockInfoFor(TAggregate aggregate)
        {
            return aggregate.Id;
        }

        protected override bool CanEditEntityCore(TAggregate aggregate, ILockInfo @lock)
        {
            return IsFreeOrOwnLock(@lock);
        }
    }
}
