/*
 * Collaboration event over a SystemActivityFeed that also carries the SystemComment and the
 * SystemReply added to it. The feed, user name and event info go to CollaborationEvent, and this
 * class requires the comment and the reply.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class SystemActivityReplyAdded : CollaborationEvent<SystemActivityFeed, SystemEventInfo>
    {
        public SystemActivityReplyAdded(SystemComment comment, SystemReply reply,
                                        SystemActivityFeed source, StandardName userName,
                                        SystemEventInfo eventInfo)
            : base(source, userName, eventInfo)
        {
            // These checks run only after the base constructor has finished, because the : base
            // call always runs first. A null comment is reported before a null reply.
            if (comment == null) throw new ArgumentNullException("comment");
            if (reply == null) throw new ArgumentNullException("reply");

            Comment = comment;
            Reply = reply;
        }

        public SystemComment Comment { get; private set; }

        public SystemReply Reply { get; private set; }
    }
}
