using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Reply to a comment on a proposal feed; built only through Factory.
    /// </summary>
    public sealed class ProposalReply : Reply
    {
        private ProposalReply(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            : base(id, content, collaborator, zone)
        {
        }

        private ProposalReply(EntityId id, string content, Collaborator collaborator, ZoneTimestamp timestamp)
            : base(id, content, collaborator, timestamp)
        {
        }

        public static class Factory
        {
            public static ProposalReply Create(EntityId id, string content, Collaborator collaborator, ZoneInfo zone)
            {
                return new ProposalReply(id, content, collaborator, zone);
            }

            /// <summary>
            /// A collaborator without an id (a deleted user) is rebuilt by name alone.
            /// </summary>
            public static ProposalReply CreateFrom(ReplySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                var collaborator = snapshot.Collaborator.Id.HasValue
                    ? new Collaborator(snapshot.Collaborator.Id.Value, snapshot.Collaborator.Name)
                    : new Collaborator(snapshot.Collaborator.Name);
                return new ProposalReply(snapshot.Id, snapshot.Content, collaborator, snapshot.Timestamp);
            }
        }
    }
}
