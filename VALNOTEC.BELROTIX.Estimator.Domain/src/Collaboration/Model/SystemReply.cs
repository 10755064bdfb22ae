using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Reply to a comment on the system feed; built only through Factory.
    /// </summary>
    public sealed class SystemReply : Reply
    {
        private SystemReply(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            : base(id, content, collaborator, zone)
        {
        }

        private SystemReply(EntityId id, string content, Collaborator collaborator, ZoneTimestamp timestamp)
            : base(id, content, collaborator, timestamp)
        {
        }

        public static class Factory
        {
            public static SystemReply Create(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            {
                return new SystemReply(id, content, collaborator, zone);
            }

            /// <summary>
            /// A collaborator without an id (a deleted user) is rebuilt by name alone.
            /// </summary>
            public static SystemReply CreateFrom(ReplySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                var collaborator = snapshot.Collaborator.Id.HasValue
                    ? new Collaborator(snapshot.Collaborator.Id.Value, snapshot.Collaborator.Name)
                    : new Collaborator(snapshot.Collaborator.Name);
                return new SystemReply(snapshot.Id, snapshot.Content, collaborator, snapshot.Timestamp);
            }
        }
    }
}
