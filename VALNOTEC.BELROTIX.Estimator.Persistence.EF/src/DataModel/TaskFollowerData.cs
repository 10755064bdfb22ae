/*
 * Link row joining a user, by FollowerId, to a task activity feed that the user follows.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskFollowerData
    {
        public Guid TaskActivityId { get; set; }
        public Guid FollowerId { get; set; }
        public TaskActivityFeedData TaskActivity { get; set; }
        public UserData User { get; set; }
    }
}
