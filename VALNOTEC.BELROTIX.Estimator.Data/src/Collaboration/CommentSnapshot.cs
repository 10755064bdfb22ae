/*
 * Holds one comment on an activity feed, located by ActivityFeed together with ActivityType, with
 * its author, text, zone timestamp and ReplySnapshot replies.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public sealed class CommentSnapshot
    {
        //--- Full state.

        public Guid Id;

        public Guid ActivityFeed;

        public ActivityType ActivityType;

        public CollaboratorSnapshot Collaborator;

        public string Content;

        public ZoneTimestamp Timestamp;

        public ReplySnapshot[] Replies;

        /// <summary>
        /// Id is nullable, so an author can be recorded by name alone; this struct is a distinct
        /// type from ReplySnapshot's identical one.
        /// </summary>
        public struct CollaboratorSnapshot
        {
            public Guid? Id;

            public string Name;
        }
    }
}
