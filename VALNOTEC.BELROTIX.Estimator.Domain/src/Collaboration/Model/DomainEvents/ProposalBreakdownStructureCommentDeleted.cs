/*
 * Records that a comment on a proposal breakdown structure was deleted, carrying the deleted
 * comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureCommentDeleted : DomainEvent
    {
        public ProposalBreakdownStructureComment Comment { get; private set; }

        /// <summary>
        /// A null comment throws ArgumentNullException, and Comment is assigned only after that
        /// check, so Comment is never null on a constructed event.
        /// </summary>
        public ProposalBreakdownStructureCommentDeleted(ProposalBreakdownStructureComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Comment = comment;
        }
    }
}
