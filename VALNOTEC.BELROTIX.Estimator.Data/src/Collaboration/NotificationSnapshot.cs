/*
 * Marks one activity event, in a feed of a given type, for one follower, with a read flag.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public sealed class NotificationSnapshot
    {
        //--- Full state.

        public Guid Id;

        public Guid Follower;

        public Guid ActivityFeed;

        public ActivityType ActivityType;

        public Guid ActivityEvent;

        public bool IsRead;
    }
}
