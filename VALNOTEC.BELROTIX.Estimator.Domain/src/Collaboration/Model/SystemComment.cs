using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Comment on the system feed, holding its replies.
    /// </summary>
    public sealed class SystemComment
        : Comment<SystemReply>
    {
        private SystemComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content, ZoneInfo zone)
            : base(id, activityFeed, collaborator, content, zone)
        {
        }

        private SystemComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content,
            ZoneTimestamp timestamp)
            : base(id, activityFeed, collaborator, content, timestamp)
        {
        }

        public override ActivityType ActivityType => ActivityType.System;

        protected override void OnReplyAdded(SystemReply reply)
        {
            Record(new SystemReplyAdded(this, reply));
        }

        protected override void OnReplyRemoved(SystemReply reply)
        {
            Record(new SystemReplyRemoved(this, reply));
        }

        public static void Delete(SystemComment comment,
            Action<SystemComment> onDelete)
        {
            if(comment == null) {
                throw new ArgumentNullException("comment");
            }
            // The callback runs before the deleted event is recorded; if it throws, no event is
            // recorded.
            if(onDelete != null) {
                onDelete(comment);
            }
            comment.Record(new SystemCommentDeleted(comment));
        }

        public static class Factory
        {
            public static SystemComment Create(
                EntityId id, EntityId activityFeed, Collaborator collaborator,
                string content, ZoneInfo zone)
            {
                // Only this path records a created event.
                SystemComment comment =
                    new SystemComment(id, activityFeed,
                        collaborator, content, zone);
                comment.Record(new SystemCommentCreated(comment));
                return comment;
            }

            public static SystemComment CreateFrom(CommentSnapshot snapshot)
            {
                if(snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                // Rejects snapshots from other activity types so one kind of comment is not loaded
                // as another.
                if(snapshot.ActivityType != ActivityType.System) {
                    throw new ArgumentException("ActivityType");
                }

                SystemComment c =
                    new SystemComment(snapshot.Id,
                        snapshot.ActivityFeed,
                        CreateCollaboratorFrom(snapshot),
                        snapshot.Content, snapshot.Timestamp);
                // Replies go straight into the dictionary, so loading records no reply events.
                foreach(var r in snapshot.Replies)
                {
                    var reply = SystemReply.Factory.CreateFrom(r);
                    c.replies.Add(reply.Id, reply);
                }
                return c;
            }

            private static Collaborator CreateCollaboratorFrom(CommentSnapshot snapshot)
            {
                // A collaborator without an id is rebuilt by name alone.
                if(snapshot.Collaborator.Id.HasValue == false) {
                    return new Collaborator(snapshot.Collaborator.Name);
                }
                return new Collaborator(snapshot.Collaborator.Id.Value,
                    snapshot.Collaborator.Name);
            }
        }
    }
}
