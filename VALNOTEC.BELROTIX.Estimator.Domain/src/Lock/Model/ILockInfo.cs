/*
 * Read-only view of one lock: the locking user's name, the zoned time the lock was taken, the root
 * aggregate's type and id, and the locked entity.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public interface ILockInfo
    {
        StandardName UserName { get; }

        ZoneTimestamp LockedIn { get; }

        LockAggregateType RootType { get; }

        EntityId Root { get; }

        EntityId Entity { get; }
    }
}
