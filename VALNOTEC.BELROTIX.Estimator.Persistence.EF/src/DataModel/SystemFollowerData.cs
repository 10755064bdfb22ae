/*
 * Link row joining a user, by FollowerId, to a system activity feed that the user follows.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class SystemFollowerData
    {
        public Guid SystemActivityId { get; set; }
        public Guid FollowerId { get; set; }
        public SystemActivityFeedData SystemActivity { get; set; }
        public UserData User { get; set; }
    }
}
