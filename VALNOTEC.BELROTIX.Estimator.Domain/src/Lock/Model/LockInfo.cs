/*
 * Immutable record of one lock as seen from an entity: the lock's root and its type, the entity it
 * covers, the user's name and when the lock was taken.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public sealed class LockInfo : ILockInfo
    {
        public LockInfo(
            EntityId root, 
            EntityId entity, 
            LockAggregateType rootType, 
            StandardName userName,
            ZoneTimestamp lockedIn)
        {
            this.Root = root ?? throw new ArgumentNullException(nameof(root));
            // Entity is the only reference argument left unchecked, so it may be null;
            // LockInfoCollection.GetInfo can still match such a record through Root.
            this.Entity = entity;
            this.RootType = rootType;
            this.UserName = userName ?? throw new ArgumentNullException(nameof(userName));
            this.LockedIn = lockedIn ?? throw new ArgumentNullException(nameof(lockedIn));
        }

        public StandardName UserName { get; }

        public ZoneTimestamp LockedIn { get; }

        public LockAggregateType RootType { get; }

        public  EntityId Root { get; }

        public  EntityId Entity { get; }
    }
}
