using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Comment on a task feed, holding its replies.
    /// </summary>
    public sealed class TaskComment
        : Comment<TaskReply>
    {
        private TaskComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content, ZoneInfo zone)
            : base(id, activityFeed, collaborator, content, zone)
        {
        }

        private TaskComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content,
            ZoneTimestamp timestamp)
            : base(id, activityFeed, collaborator, content, timestamp)
        {
        }

        public override ActivityType ActivityType => ActivityType.Task;

        protected override void OnReplyAdded(TaskReply reply)
        {
            Record(new TaskReplyAdded(this, reply));
        }

        protected override void OnReplyRemoved(TaskReply reply)
        {
            Record(new TaskReplyRemoved(this, reply));
        }

        public static void Delete(TaskComment comment,
            Action<TaskComment> onDelete)
        {
            if(comment == null) {
                throw new ArgumentNullException("comment");
            }
            // The callback runs before the deleted event is recorded; if it throws, no event is
            // recorded.
            if(onDelete != null) {
                onDelete(comment);
            }
            comment.Record(new TaskCommentDeleted(comment));
        }

        public static class Factory
        {
            public static TaskComment Create(
                EntityId id, EntityId activityFeed, Collaborator collaborator,
                string content, ZoneInfo zone)
            {
                // Only this path records a created event.
                TaskComment comment =
                    new TaskComment(id, activityFeed,
                        collaborator, content, zone);
                comment.Record(new TaskCommentCreated(comment));
                return comment;
            }

            public static TaskComment CreateFrom(CommentSnapshot snapshot)
            {
                if(snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                // Rejects snapshots from other activity types so one kind of comment is not loaded
                // as another.
                if(snapshot.ActivityType != ActivityType.Task) {
                    throw new ArgumentException("ActivityType");
                }

                TaskComment c =
                    new TaskComment(snapshot.Id,
                        snapshot.ActivityFeed,
                        CreateCollaboratorFrom(snapshot),
                        snapshot.Content, snapshot.Timestamp);
                // Replies go straight into the dictionary, so loading records no reply events.
                foreach(var r in snapshot.Replies)
                {
                    var reply = TaskReply.Factory.CreateFrom(r);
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
