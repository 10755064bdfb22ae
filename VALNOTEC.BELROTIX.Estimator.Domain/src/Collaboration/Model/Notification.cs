/*
 * Models a notification that ties a follower to one event in an activity feed and tracks whether
 * the follower has read it. New notifications come from the nested Factory with IsRead false and
 * record NotificationCreated, while CreateFrom rebuilds one from a snapshot and records no event.
 * Read and Delete record NotificationRead and NotificationDeleted on the aggregate. GetSnapshot
 * flattens the current state back into a NotificationSnapshot.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class Notification : AggregateRoot
    {
        /// <summary>
        /// Private, so instances come only through Factory. The follower, feed and event ids are
        /// required, and id is handed to the base constructor.
        /// </summary>
        private Notification(EntityId id, EntityId follower, EntityId activityFeed, VALNOTEC.BELROTIX.Estimator.Data.Collaboration.ActivityType activityType, EntityId activityEvent, bool isRead)
        : base(id)
        {
            if (follower == null) throw new ArgumentNullException("follower");
            if (activityFeed == null) throw new ArgumentNullException("activityFeed");
            if (activityEvent == null) throw new ArgumentNullException("activityEvent");

            Follower = follower;
            ActivityFeed = activityFeed;
            ActivityEvent = activityEvent;
            ActivityType = activityType;
            IsRead = isRead;
        }

        public EntityId Follower { get; private set; }

        public EntityId ActivityFeed { get; private set; }

        public EntityId ActivityEvent { get; private set; }

        public VALNOTEC.BELROTIX.Estimator.Data.Collaboration.ActivityType ActivityType { get; private set; }

        public bool IsRead { get; private set; }

        /// <summary>
        /// Idempotent: a second call returns early, so NotificationRead is recorded only when
        /// IsRead changes from false to true.
        /// </summary>
        public void Read()
        {
            if (IsRead) return;

            IsRead = true;

            Record(new NotificationRead(this));
        }

        public NotificationSnapshot GetSnapshot()
        {
            return new NotificationSnapshot
                {
                    Id = Id.Value,
                    Follower = Follower.Value,
                    ActivityFeed = ActivityFeed.Value,
                    ActivityType = ActivityType,
                    ActivityEvent = ActivityEvent,
                    IsRead = IsRead
                };
        }

        /// <summary>
        /// Runs the optional onDelete callback first, then records NotificationDeleted, so if the
        /// callback throws, no event is recorded. A null callback is skipped.
        /// </summary>
        public static void Delete(Notification notification, Action<Notification> onDelete)
        {
            if (notification == null) throw new ArgumentNullException("notification");

            onDelete?.Invoke(notification);

            notification.Record(new NotificationDeleted(notification));
        }

        public static class Factory
        {
            /// <summary>
            /// For events that belong to no proposal, such as those of the system feed.
            /// </summary>
            public static Notification Create(EntityId id, EntityId follower, EventInfo eventInfo)
            {
                return Create(id, follower, eventInfo, null);
            }

            /// <summary>
            /// proposal may be null, as the three-argument overload passes it, and is only
            /// forwarded into the NotificationCreated event. The event info's id becomes
            /// ActivityEvent.
            /// </summary>
            public static Notification Create(EntityId id, EntityId follower, EventInfo eventInfo, Proposal proposal)
            {
                if (eventInfo == null) throw new ArgumentNullException("eventInfo");

                var notification = new Notification(id, follower, eventInfo.ActivityFeed, eventInfo.ActivityType, eventInfo.Id, false);

                notification.Record(new NotificationCreated(notification, eventInfo, proposal));

                return notification;
            }

            /// <summary>
            /// Rehydration path: unlike Create, this keeps the stored IsRead value and records no
            /// event.
            /// </summary>
            public static Notification CreateFrom(NotificationSnapshot snapshot)
            {
                if (snapshot == null) throw new ArgumentNullException("snapshot");

                return new Notification(snapshot.Id, snapshot.Follower, snapshot.ActivityFeed, snapshot.ActivityType, snapshot.ActivityEvent, snapshot.IsRead);
            }
        }
    }
}
