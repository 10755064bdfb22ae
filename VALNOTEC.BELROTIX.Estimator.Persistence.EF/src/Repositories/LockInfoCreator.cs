/*
 * Shared base for the lock resolvers, turning stored lock rows, or loose values, into ILockInfo
 * objects. Entity ids are wrapped as EntityId and the holder name as StandardName.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Data.Lock;
    using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using System;

    public class LockInfoCreator
    {
        protected ILockInfo CreateInfo(Guid source, EntityLockData @lock)
        {
            // A lock with a UserId takes the name from the linked User, which is why the resolvers
            // eager-load User; otherwise it uses the UserName stored on the lock row.
            var name = @lock.UserId.HasValue ? @lock.User.Name : @lock.UserName;

            return this.CreateInfo(
                @lock.RootId,
                source,
                (LockAggregateType)@lock.Type,
                name,
                DataHelper.DeserializeZoneTimestamp(@lock.LockedIn));
        }
        protected ILockInfo CreateInfo(Guid root, Guid source, LockAggregateType type, string name, ZoneTimestamp lockedIn)
        {
            return new LockInfo(
                new EntityId(root),
                new EntityId(source),
                type,
                new StandardName(name),
                lockedIn);
        }
        /// <summary>
        /// Gives a timestamp in the default zone, for locks that have no stored lock time.
        /// </summary>
        protected ZoneTimestamp GetDefaultZoneTimestamp()
        {
            return new ZoneTimestamp(ZoneInfo.GetDefaultZone());
        }
    }
}
