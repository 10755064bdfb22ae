/*
 * Records the creation of a proposal comment, carrying the new comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalCommentCreated : DomainEvent
    {
        public ProposalComment Comment { get; private set; }

        /// <summary>
        /// A null comment throws ArgumentNullException, so Comment is never null on a constructed
        /// event.
        /// </summary>
        public ProposalCommentCreated(ProposalComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Comment = comment;
        }
    }
}
