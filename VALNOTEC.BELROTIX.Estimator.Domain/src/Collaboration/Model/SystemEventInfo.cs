/*
 * Represents a system-kind activity feed entry that can only be built through its nested factory,
 * because the constructor is private. Create records a creation event on the new instance.
 * CreateFrom rebuilds an entry from a stored snapshot without recording anything. Delete runs an
 * optional caller callback before recording a deletion event.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class SystemEventInfo : EventInfo
    {
        private SystemEventInfo(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp)
            : base(id, activityFeed, user, data, timestamp)
        {
        }

        public override ActivityType ActivityType
        {
            get { return ActivityType.System; }
        }

        /// <summary>
        /// The null check comes first, so neither the callback nor the deletion record runs for a
        /// missing entry; a null onDelete is simply skipped.
        /// </summary>
        public static void Delete(SystemEventInfo eventInfo, Action<SystemEventInfo> onDelete)
        {
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }
            if (onDelete != null)
            {
                onDelete(eventInfo);
            }
            eventInfo.Record(new SystemEventInfoDeleted(eventInfo));
        }

        public static class Factory
        {
            public static SystemEventInfo Create(EntityId id, EntityId activityFeed, UserInfo user, IEventData data,
                ZoneTimestamp timestamp)
            {
                var eventInfo = new SystemEventInfo(id, activityFeed, user, data, timestamp);
                eventInfo.Record(new SystemEventInfoCreated(eventInfo));
                return eventInfo;
            }

            public static SystemEventInfo CreateFrom(EventInfoSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException("snapshot");
                }
                // A snapshot with no stored user id still yields a UserInfo, carrying only the
                // name.
                UserInfo user = snapshot.User.HasValue
                    ? new UserInfo(snapshot.User.Value, snapshot.UserName)
                    : new UserInfo(snapshot.UserName);
                return new SystemEventInfo(snapshot.Id, snapshot.ActivityFeed, user, snapshot.Data, snapshot.Timestamp);
            }
        }
    }
}
