/*
 * Models a comment on a PBS activity feed and the replies it holds, recording a domain event when
 * a comment is created, deleted, or gains or loses a reply. Factory.Create builds a new comment
 * from a ZoneInfo and records its creation. Factory.CreateFrom rebuilds a comment from a
 * CommentSnapshot, restoring its collaborator, stored timestamp and replies without recording any
 * events.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class ProposalBreakdownStructureComment
        : Comment<ProposalBreakdownStructureReply>
    {
        /// <summary>
        /// Factory.Create uses this constructor; the ZoneTimestamp constructor below is used by
        /// CreateFrom to keep the timestamp stored in the snapshot.
        /// </summary>
        private ProposalBreakdownStructureComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator, string content, ZoneInfo zone)
            : base(id, activityFeed, collaborator, content, zone)
        {
        }

        private ProposalBreakdownStructureComment(EntityId id, EntityId activityFeed,
            Collaborator collaborator,string content,
            ZoneTimestamp timestamp)
            : base(id, activityFeed, collaborator, content, timestamp)
        {
        }

        public override ActivityType ActivityType => ActivityType.PBS;

        protected override void OnReplyAdded(ProposalBreakdownStructureReply reply)
        {
            Record(new ProposalBreakdownStructureReplyAdded(this, reply));
        }

        protected override void OnReplyRemoved(ProposalBreakdownStructureReply reply)
        {
            Record(new ProposalBreakdownStructureReplyRemoved(this, reply));
        }

        /// <summary>
        /// The optional callback runs before the deletion event is recorded; if it throws, no event
        /// is recorded.
        /// </summary>
        public static void Delete(ProposalBreakdownStructureComment comment,
            Action<ProposalBreakdownStructureComment> onDelete)
        {
            if(comment == null) {
                throw new ArgumentNullException("comment");
            }
            if(onDelete != null) {
                onDelete(comment);
            }
            comment.Record(new ProposalBreakdownStructureCommentDeleted(comment));
        }

        public static class Factory
        {
            public static ProposalBreakdownStructureComment Create(
                EntityId id, EntityId activityFeed, Collaborator collaborator,
                string content, ZoneInfo zone)
            {
                ProposalBreakdownStructureComment comment =
                    new ProposalBreakdownStructureComment(id, activityFeed,
                        collaborator, content, zone);
                comment.Record(new ProposalBreakdownStructureCommentCreated(comment));
                return comment;
            }

            public static ProposalBreakdownStructureComment CreateFrom(CommentSnapshot snapshot)
            {
                if(snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                // A snapshot belonging to any other activity type is rejected, so only PBS
                // comments are rebuilt here.
                if(snapshot.ActivityType != ActivityType.PBS) {
                    throw new ArgumentException("ActivityType");
                }

                ProposalBreakdownStructureComment c =
                    new ProposalBreakdownStructureComment(snapshot.Id,
                        snapshot.ActivityFeed,
                        CreateCollaboratorFrom(snapshot),
                        snapshot.Content, snapshot.Timestamp);
                var rs = CreateRepliesFrom(snapshot);
                foreach(var r in rs)
                {
                    // Replies go straight into the replies collection, keyed by reply Id, so this
                    // loop records no reply-added events.
                    c.replies.Add(r.Id, r);
                }
                return c;
            }

            private static Collaborator CreateCollaboratorFrom(CommentSnapshot snapshot)
            {
                // A snapshot collaborator without an Id is rebuilt from its name alone.
                if(snapshot.Collaborator.Id.HasValue == false) {
                    return new Collaborator(snapshot.Collaborator.Name);
                }
                return new Collaborator(snapshot.Collaborator.Id.Value,
                    snapshot.Collaborator.Name);
            }

            private static ProposalBreakdownStructureReply[] CreateRepliesFrom(CommentSnapshot snapshot)
            {
                // The result keeps the snapshot's reply order, and a snapshot with no replies
                // yields an empty array.
                ProposalBreakdownStructureReply[] rs = new ProposalBreakdownStructureReply[snapshot.Replies.Length];
                for(int i = 0; i < snapshot.Replies.Length; i++) {
                    rs[i] = ProposalBreakdownStructureReply.Factory.CreateFrom(snapshot.Replies[i]);
                }
                return rs;
            }
        }
    }
}
