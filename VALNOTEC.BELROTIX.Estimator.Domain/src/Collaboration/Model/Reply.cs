/*
 * Base entity for a reply inside a comment, recording who wrote it, its text and a zoned
 * timestamp. Both constructors refuse a null collaborator. One builds the timestamp from a zone,
 * and the other takes one ready-made. GetSnapshot flattens the reply into ReplySnapshot data,
 * which Comment uses when it snapshots its replies.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public abstract class Reply : DomainEntity<EntityId>
    {
        public Collaborator Collaborator { get; private set; }
        public string Content { get; private set; }
        public ZoneTimestamp Timestamp { get; private set; }


        protected Reply(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            : base(id)
        {
            if (collaborator == null)
            {
                throw new global::System.ArgumentNullException("collaborator");
            }
            if (zone == null)
            {
                throw new global::System.ArgumentNullException("zone");
            }
            // Content may be null; only the collaborator and the zone are checked.
            Content = content;
            Collaborator = collaborator;
            Timestamp = new ZoneTimestamp(zone);
        }
        protected Reply(EntityId id, string content, Collaborator collaborator, ZoneTimestamp timestamp)
            : base(id)
        {
            if (collaborator == null)
            {
                throw new global::System.ArgumentNullException("collaborator");
            }
            if (timestamp == null)
            {
                throw new global::System.ArgumentNullException("timestamp");
            }
            Content = content;
            Collaborator = collaborator;
            Timestamp = timestamp;
        }


        /// <summary>
        /// Declared with new, so it hides the base GetSnapshot only when called through a Reply
        /// reference. A collaborator with no id gives a null snapshot Id.
        /// </summary>
        public new ReplySnapshot GetSnapshot()
        {
            var snapshot = new ReplySnapshot()
            {
                Id = Id.Value,
                Collaborator = new ReplySnapshot.CollaboratorSnapshot()
                {
                    Id = Collaborator.Id?.Value,
                    Name = Collaborator.Name.Value
                },
                Content = Content,
                Timestamp = Timestamp
            };
            return snapshot;
        }
    }
}
