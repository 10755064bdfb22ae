/*
 * Records a reply added to a proposal breakdown structure comment, pairing the parent comment with
 * the new reply.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureReplyAdded : DomainEvent
    {
        public ProposalBreakdownStructureComment Comment { get; private set; }

        public ProposalBreakdownStructureReply Reply { get; private set; }

        /// <summary>
        /// The comment and the reply must both be non-null. The comment is checked first, so it is
        /// the parameter named when both are missing.
        /// </summary>
        public ProposalBreakdownStructureReplyAdded(ProposalBreakdownStructureComment comment, ProposalBreakdownStructureReply reply)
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
