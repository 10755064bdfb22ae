using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Comment on a proposal feed, holding its replies.
    /// </summary>
    public sealed class ProposalComment
        : Comment<ProposalReply>
    {
        private ProposalComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content, ZoneInfo zone)
            : base(id, activityFeed, collaborator, content, zone)
        {
        }

        private ProposalComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content,
            ZoneTimestamp timestamp)
            : base(id, activityFeed, collaborator, content, timestamp)
        {
        }

        public override ActivityType ActivityType => ActivityType.Proposal;

        protected override void OnReplyAdded(ProposalReply reply)
        {
            Record(new ProposalReplyAdded(this, reply));
        }

        protected override void OnReplyRemoved(ProposalReply reply)
        {
            Record(new ProposalReplyRemoved(this, reply));
        }

        public static void Delete(ProposalComment comment,
            Action<ProposalComment> onDelete)
        {
            if(comment == null) {
                throw new ArgumentNullException("comment");
            }
            // The callback runs before the deleted event is recorded; if it throws, no event is
            // recorded.
            if(onDelete != null) {
                onDelete(comment);
            }
            comment.Record(new ProposalCommentDeleted(comment));
        }

        public static class Factory
        {
            public static ProposalComment Create(
                EntityId id, EntityId activityFeed, Collaborator collaborator,
                string content, ZoneInfo zone)
            {
                // Only this path records a created event.
                ProposalComment comment =
                    new ProposalComment(id, activityFeed,
                        collaborator, content, zone);
                comment.Record(new ProposalCommentCreated(comment));
                return comment;
            }

            public static ProposalComment CreateFrom(CommentSnapshot snapshot)
            {
                if(snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                // Rejects snapshots from other activity types so one kind of comment is not loaded
                // as another.
                if(snapshot.ActivityType != ActivityType.Proposal) {
                    throw new ArgumentException("ActivityType");
                }

                ProposalComment c =
                    new ProposalComment(snapshot.Id,
                        snapshot.ActivityFeed,
                        CreateCollaboratorFrom(snapshot),
                        snapshot.Content, snapshot.Timestamp);
                // Replies go straight into the dictionary, so loading records no reply events.
                foreach(var r in snapshot.Replies)
                {
                    var reply = ProposalReply.Factory.CreateFrom(r);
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
