using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// One event recorded on an activity feed: who acted, when, and the event data. Subclasses fix
    /// the kind of feed through ActivityType.
    /// </summary>
    public abstract class EventInfo : AggregateRoot
    {
        protected EventInfo(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp)
            : base(id)
        {
            if (activityFeed == null)
            {
                throw new ArgumentNullException(nameof(activityFeed));
            }
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if (timestamp == null)
            {
                throw new ArgumentNullException(nameof(timestamp));
            }
            ActivityFeed = activityFeed;
            User = user;
            Data = data;
            Timestamp = timestamp;
        }

        public EntityId ActivityFeed { get; private set; }

        public UserInfo User { get; private set; }

        public IEventData Data { get; private set; }

        public ZoneTimestamp Timestamp { get; private set; }

        public abstract ActivityType ActivityType { get; }

        /// <summary>
        /// A deleted user (no id) is stored with a null user id and the name kept.
        /// </summary>
        public EventInfoSnapshot GetSnapshot()
        {
            return new EventInfoSnapshot
            {
                Id = Id.Value,
                ActivityFeed = ActivityFeed.Value,
                ActivityType = ActivityType,
                User = User.Id?.Value,
                UserName = User.Name.Value,
                Data = Data,
                Timestamp = Timestamp
            };
        }
    }
}
