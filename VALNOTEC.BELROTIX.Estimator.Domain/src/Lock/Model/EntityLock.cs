/*
 * Holds the set of entities locked under one proposal for one user: a root entry that is always
 * first in the list, followed by extra entries added through Lock. Factory.Create builds a new
 * lock and records a lock event, while Factory.Load rebuilds one from an EntityLockSnapshot and
 * records nothing. GetSnapshot and Load mirror each other: the snapshot lists every entry
 * including the root, and Load removes the root's entry before handing the rest to the
 * constructor. DeleteAsync records the unlock event and then runs the caller's delete callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public sealed class EntityLock : AggregateRoot
    {
        /// <summary>
        /// The root entry sits at index 0 and extra entries follow in the order they were added;
        /// HasLock, GetLock and GetSnapshot all read this one list.
        /// </summary>
        private IList<LockObject> locks;

        private EntityLock(
            EntityId id,
            EntityId proposal,
            ZoneTimestamp lockedIn,
            LockUserInfo userInfo,
            LockObject root,
            IEnumerable<LockObject> locks = null)
            : base(id)
        {
            this.Proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.LockedIn = lockedIn ?? throw new ArgumentNullException(nameof(lockedIn));
            this.UserInfo = userInfo ?? throw new ArgumentNullException(nameof(userInfo));

            if (root == null)
            {
                throw new ArgumentNullException(nameof(root));
            }

            //Root first
            this.locks = new List<LockObject>();
            this.locks.Add(root);

            if (locks != null)
            {
                //Add current locks
                foreach (var @lock in locks)
                {
                    // Rejects a second root, or an entry already in the list by LockObject's
                    // equality, so Load has to strip the root's own entry from a snapshot before
                    // calling here.
                    if (@lock.IsRoot || this.locks.Contains(@lock))
                    {
                        throw new Exception("Invalid lock object");
                    }

                    this.locks.Add(@lock);
                }
            }
        }

        public EntityId Proposal { get; }

        public ZoneTimestamp LockedIn { get; }

        public LockUserInfo UserInfo { get; private set; }

        public LockObject Root
        {
            get
            {
                // Looks for the entry flagged as root instead of reading index 0; First throws
                // InvalidOperationException if the root given to the constructor was not flagged
                // as root.
                return locks.First(l => l.IsRoot);
            }
        }

        public bool HasLock(EntityId source)
        {
            return locks.Any(l => l.Source == source);
        }

        public void Lock(EntityId source, LockAggregateType type)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // The root check runs before HasLock so that relocking the root gets its own message,
            // since HasLock searches every entry, the root included.
            if (source == Root.Source)
            {
                throw new InvalidOperationException("Cannot lock root again");
            }

            if (HasLock(source))
            {
                throw new InvalidOperationException("Already has lock");
            }

            locks.Add(LockObject.Factory.Create(source, type));
        }

        public void Embed(User user)
        {
            UserInfo = UserInfo.Embed(user);
        }

        public IEnumerable<LockObject> GetLocks()
        {
            // Returns the internal list itself, so entries that Lock adds later also appear in a
            // sequence returned earlier.
            return locks;
        }

        public LockObject GetLock(EntityId source)
        {
            return locks.FirstOrDefault(l => l.Source == source);
        }

        public EntityLockSnapshot GetSnapshot()
        {
            var snapshot = new EntityLockSnapshot()
            {
                Id = Id.Value,
                Proposal = Proposal.Value,
                Source = Root.Source.Value,
                SourceType = Root.Type,
                LockedIn = LockedIn,
                User = UserInfo.IsEmbeded ? (Guid?)null : UserInfo.User.Value,
                UserName = UserInfo.UserName.Value,
                Locks = locks
                    .Select(@lock => new LockObjectSnapshot()
                    {
                        Source = @lock.Source.Value,
                        Type = @lock.Type
                    })
                    .ToArray()
            };

            return snapshot;
        }

        public static async Task DeleteAsync(EntityLock @lock, Func<EntityLock, Task> onDeleteAsync)
        {
            // The unlock event is recorded before the callback runs, so it stays recorded even if
            // the callback throws; a null callback only records the event.
            @lock.Record(LockDomainEventHelpers.GetUnlockEvent(@lock));

            if (onDeleteAsync != null)
            {
                await onDeleteAsync(@lock);
            }
        }

        public static class Factory
        {
            public static EntityLock Create(EntityId id, EntityId proposal, ZoneTimestamp lockedIn, LockUserInfo userInfo, LockObject root)
            {
                var @lock = new EntityLock(id, proposal, lockedIn, userInfo, root);

                @lock.Record(LockDomainEventHelpers.GetLockEvent(@lock));

                return @lock;
            }

            public static EntityLock Load(EntityLockSnapshot snapshot)
            {
                // Example: a snapshot with Source R and Locks [R, A, B] gives root R through
                // CreateRoot, and extra entries A and B in that order from the filtered list.
                var userInfo = snapshot.User.HasValue
                    ? LockUserInfo.Factory.Create(new EntityId(snapshot.User.Value), new StandardName(snapshot.UserName))
                    : LockUserInfo.Factory.CreateEmbeded(new StandardName(snapshot.UserName));

                var root = LockObject.Factory.CreateRoot(
                    new EntityId(snapshot.Source),
                    snapshot.SourceType);

                var locks = snapshot.Locks
                    .Where(l => l.Source != snapshot.Source)
                    .Select(l => LockObject.Factory.Create(new EntityId(l.Source), l.Type));

                return new EntityLock(
                    new EntityId(snapshot.Id),
                    new EntityId(snapshot.Proposal),
                    snapshot.LockedIn,
                    userInfo,
                    root,
                    locks);
            }
        }
    }
}
