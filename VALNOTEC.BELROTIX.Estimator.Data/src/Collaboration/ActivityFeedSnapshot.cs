/*
 * Abstract base for the system, proposal, breakdown structure and task feed snapshots, none of
 * which add fields, so each feed carries only an identifier, a source and a follower array.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public abstract class ActivityFeedSnapshot
    {
        //--- Full state.
        public Guid Id;

        public Guid Source;

        public FollowerSnapshot[] Followers;

        /// <summary>
        /// Value type, so a freshly created Followers array holds entries with an empty Guid and a
        /// null Name.
        /// </summary>
        public struct FollowerSnapshot
        {
            public Guid Id;

            public string Name;
        }
    }
}
