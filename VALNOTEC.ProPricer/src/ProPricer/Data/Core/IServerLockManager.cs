/*
 * Contract for server locks: PutLocks places locks and returns conflict info, UpdateLocks
 * downgrades one key set and releases another, and ReleaseAllLocks drops every lock.
 */
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IServerLockManager
    {
        LockConflictInfo PutLocks(IEnumerable<Lock> items);
        void UpdateLocks(IEnumerable<LockKey> downgradeKeys, IEnumerable<LockKey> releaseKeys);
        void ReleaseAllLocks();
    }
}
