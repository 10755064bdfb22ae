/*
 * Models a task-kind activity feed entry whose private constructor forces creation through the
 * nested factory. Entries made by Create carry a recorded creation event, while entries restored
 * by CreateFrom from a snapshot carry none. Delete hands the entry to an optional callback before
 * recording its deletion event.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class TaskEventInfo : EventInfo
    {
        private TaskEventInfo(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp)
            : base(id, activityFeed, user, data, timestamp)
        {
        }

        public override ActivityType ActivityType
        {
            get { return ActivityType.Task; }
        }

        /// <summary>
        /// The callback receives the entry before TaskEventInfoDeleted is recorded, so it runs
        /// ahead of the deletion record; passing null for onDelete only records the event.
        /// </summary>
        public static void Delete(TaskEventInfo eventInfo, Action<TaskEventInfo> onDelete)
        {
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }
            if (onDelete != null)
            {
                onDelete(eventInfo);
            }
            eventInfo.Record(new TaskEventInfoDeleted(eventInfo));
        }

        public static class Factory
        {
            public static TaskEventInfo Create(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp)
            {
                var eventInfo = new TaskEventInfo(id, activityFeed, user, data, timestamp);
                eventInfo.Record(new TaskEventInfoCreated(eventInfo));
                return eventInfo;
            }

            public static TaskEventInfo CreateFrom(EventInfoSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException("snapshot");
                }
                // When snapshot.User has no value, the user is rebuilt from UserName alone rather
                // than failing.
                UserInfo user = snapshot.User.HasValue
                    ? new UserInfo(snapshot.User.Value, snapshot.UserName)
                    : new UserInfo(snapshot.UserName);
                return new TaskEventInfo(snapshot.Id, snapshot.ActivityFeed, user, snapshot.Data, snapshot.Timestamp);
            }
        }
    }
}
