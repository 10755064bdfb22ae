/*
 * Records one activity event for one follower: the feed id, its ActivityType, the event id and an
 * IsRead flag, plus the linked user.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class NotificationData
    {
        public Guid Id { get; set; }
        public Guid FollowerId { get; set; }
        public Guid ActivityFeedId { get; set; }
        public Data.Collaboration.ActivityType ActivityType { get; set; }
        public Guid ActivityEventId { get; set; }
        public bool IsRead { get; set; }
        public UserData User { get; set; }
    }
}
