/*
 * Base aggregate for a comment posted by a collaborator to one activity feed, holding its replies
 * in a dictionary keyed by reply id. Add and Remove change that dictionary and then call the
 * OnReplyAdded or OnReplyRemoved hook a derived type supplies. GetSnapshot turns the comment, and
 * each reply through Reply.GetSnapshot, into plain CommentSnapshot data.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public abstract class Comment<TReply> : AggregateRoot where TReply : Reply
    {
        /// <summary>
        /// Keyed by each reply's Id; both constructors create it empty.
        /// </summary>
        protected IDictionary<EntityId, TReply> replies;

        public Collaborator Collaborator { get; private set; }

        public EntityId ActivityFeed { get; private set; }

        public abstract ActivityType ActivityType { get; }

        public string Content { get; private set; }
        public ZoneTimestamp Timestamp { get; private set; }


        /// <summary>
        /// Builds the timestamp from the given zone; content is stored as given and is not checked
        /// for null.
        /// </summary>
        protected Comment(EntityId id, EntityId activityFeed, Collaborator collaborator, string content, ZoneInfo zone)
            : base(id)
        {
            if (activityFeed == null)
            {
                throw new global::System.ArgumentNullException("activityFeed");
            }
            if (collaborator == null)
            {
                throw new global::System.ArgumentNullException("collaborator");
            }
            if (zone == null)
            {
                throw new global::System.ArgumentNullException("zone");
            }
            replies = new Dictionary<EntityId, TReply>();
            Collaborator = collaborator;
            ActivityFeed = activityFeed;
            Content = content;
            Timestamp = new ZoneTimestamp(zone);
        }
        /// <summary>
        /// Takes a ready-made timestamp instead of a zone; otherwise it makes the same checks and
        /// assignments as the other constructor.
        /// </summary>
        protected Comment(EntityId id, EntityId activityFeed, Collaborator collaborator, string content, ZoneTimestamp timestamp)
            : base(id)
        {
            if (activityFeed == null)
            {
                throw new global::System.ArgumentNullException("activityFeed");
            }
            if (collaborator == null)
            {
                throw new global::System.ArgumentNullException("collaborator");
            }
            if (timestamp == null)
            {
                throw new global::System.ArgumentNullException("timestamp");
            }
            replies = new Dictionary<EntityId, TReply>();
            Collaborator = collaborator;
            ActivityFeed = activityFeed;
            Content = content;
            Timestamp = timestamp;
        }


        protected abstract void OnReplyAdded(TReply reply);
        protected abstract void OnReplyRemoved(TReply reply);
        /// <summary>
        /// Returns null when no reply has this id; a null id makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public TReply GetReply(EntityId id)
        {
            TReply reply = null;
            replies.TryGetValue(id, out reply);
            return reply;
        }
        public IEnumerable<TReply> GetReplies()
        {
            // Hands out the dictionary's live value collection, so later Add or Remove calls show
            // through it, and its order is not guaranteed.
            return replies.Values;
        }


        /// <summary>
        /// Declared with new, so it hides the base GetSnapshot only when called through a Comment
        /// reference. A collaborator with no id gives a null snapshot Id.
        /// </summary>
        public new CommentSnapshot GetSnapshot()
        {
            var snapshot = new CommentSnapshot()
            {
                Id = Id.Value,
                ActivityFeed = ActivityFeed.Value,
                ActivityType = ActivityType,
                Collaborator = new CommentSnapshot.CollaboratorSnapshot()
                {
                    Id = Collaborator.Id?.Value,
                    Name = Collaborator.Name.Value
                },
                Content = Content,
                Timestamp = Timestamp,
                Replies = GetReplySnapshot()
            };
            return snapshot;
        }
        private ReplySnapshot[] GetReplySnapshot()
        {
            int index = 0;
            // Sized from the reply count and filled in Values order; three replies fill indexes 0
            // to 2.
            var snapshots = new ReplySnapshot[replies.Count];
            foreach (var reply in replies.Values)
            {
                snapshots[index] = reply.GetSnapshot();
                ++index;
            }
            return snapshots;
        }


        public void Add(TReply reply)
        {
            if (reply == null)
            {
                throw new global::System.ArgumentNullException("reply");
            }
            // A second reply with the same Id makes the dictionary throw ArgumentException, and
            // OnReplyAdded is then not called.
            replies.Add(reply.Id, reply);
            OnReplyAdded(reply);
        }
        public void Remove(EntityId reply)
        {
            if (reply == null)
            {
                throw new global::System.ArgumentNullException("reply");
            }
            // The reply is looked up first so that the hook receives the removed instance.
            TReply removed = null;
            if (!replies.TryGetValue(reply, out removed))
            {
                return; // reply not found -- do not raise an exception because it must be deleted already.
            }
            replies.Remove(reply);
            OnReplyRemoved(removed);
        }
    }
}
