using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    /// <summary>
    /// Counterpart of the reply-added event for a reply taken off a SystemComment in a
    /// SystemActivityFeed. It stores the comment and reply alongside the base collaboration data.
    /// </summary>
    public sealed class SystemActivityReplyRemoved : CollaborationEvent<SystemActivityFeed, SystemEventInfo>
    {
        public SystemActivityReplyRemoved(SystemComment comment,SystemReply reply, 
                                        SystemActivityFeed source, StandardName userName,
                                        SystemEventInfo eventInfo)
            : base(source, userName, eventInfo)
        {
            // The base constructor runs before these checks, and a null comment throws first even
            // if reply is also null.
            if (comment == null) throw new ArgumentNullException("comment");
            if (reply == null) throw new ArgumentNullException("reply");

            Comment = comment;
            Reply = reply;
        }

        public SystemComment Comment { get; private set; }

        public SystemReply Reply { get; private set; }
    }
}
