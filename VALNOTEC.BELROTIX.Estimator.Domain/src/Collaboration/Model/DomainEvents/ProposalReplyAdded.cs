/*
 * Records a reply added to a proposal comment, pairing the parent comment with the new reply.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalReplyAdded : DomainEvent
    {
        public ProposalComment Comment { get; private set; }

        public ProposalReply Reply { get; private set; }

        /// <summary>
        /// The comment and the reply must be non-null. The comment is checked first, so it is
        /// reported when both are missing.
        /// </summary>
        public ProposalReplyAdded(ProposalComment comment, ProposalReply reply)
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
