/*
 * Holds one reply, with its author, text and zone timestamp; CommentSnapshot.Replies holds these.
 * Its author struct mirrors the comment's but is a separate type, so values do not assign across.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public sealed class ReplySnapshot
    {
        //--- Full state.

        public Guid Id;

        public CollaboratorSnapshot Collaborator;

        public string Content;

        public ZoneTimestamp Timestamp;

        public struct CollaboratorSnapshot
        {
            public Guid? Id;

            public string Name;
        }
    }
}
