/*
 * Records a reply added to a system comment, pairing the parent comment with the new reply.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class SystemReplyAdded : DomainEvent
    {
        public SystemComment Comment { get; private set; }

        public SystemReply Reply { get; private set; }

        /// <summary>
        /// The comment and the reply must be non-null. The comment is checked first, so it is
        /// reported when both are missing.
        /// </summary>
        public SystemReplyAdded(SystemComment comment, SystemReply reply)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            if (reply == null)
            {
                throw new ArgumentNullException(nameof(reply));
            }

            Comment = comment;
            Reply = reply;
        }
    }
}
