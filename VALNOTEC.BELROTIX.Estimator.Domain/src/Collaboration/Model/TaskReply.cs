using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Reply to a comment on a task feed; built only through Factory.
    /// </summary>
    public sealed class TaskReply : Reply
    {
        private TaskReply(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            : base(id, content, collaborator, zone)
        {
        }

        private TaskReply(EntityId id, string content, Collaborator collaborator, ZoneTimestamp timestamp)
            : base(id, content, collaborator, timestamp)
        {
        }

        public static class Factory
        {
            public static TaskReply Create(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            {
                return new TaskReply(id, content, collaborator, zone);
            }

            /// <summary>
            /// A collaborator without an id (a deleted user) is rebuilt by name alone.
            /// </summary>
            public static TaskReply CreateFrom(ReplySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                var collaborator = snapshot.Collaborator.Id.HasValue
                    ? new Collaborator(snapshot.Collaborator.Id.Value, snapshot.Collaborator.Name)
                    : new Collaborator(snapshot.Collaborator.Name);
                return new TaskReply(snapshot.Id, snapshot.Content, collaborator, snapshot.Timestamp);
            }
        }
    }
}
