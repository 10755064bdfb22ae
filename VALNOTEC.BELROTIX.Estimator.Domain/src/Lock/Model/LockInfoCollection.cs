/*
 * Wraps a copied list of lock records and answers whether an entity is a lock root or is covered
 * by any lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public sealed class LockInfoCollection
    {
        private IList<ILockInfo> locks;

        public LockInfoCollection(IEnumerable<ILockInfo> locks)
        {
            if (locks == null)
            {
                throw new ArgumentNullException(nameof(locks));
            }
            
            this.locks = new List<ILockInfo>(locks);
        }

        public IEnumerable<ILockInfo> Locks
        {
            get
            {
                return locks;
            }
        }

        public bool Any()
        {
            return locks.Any();
        }

        public bool IsRoot(EntityId entity)
        {
            return locks.Any(l => l.Root == entity);
        }

        public ILockInfo GetInfo(EntityId entity)
        {
            // Matches either the covered entity or the root and returns the first such record, or
            // null when nothing matches; IsRoot only looks at Root.
            return locks.FirstOrDefault(l => l.Entity == entity || l.Root == entity);
        }
    }
}
