/*
 * Announces a new comment on a breakdown structure; the constructor rejects a null comment, so
 * Comment is always set.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class ProposalBreakdownStructureCommentCreated : DomainEvent
    {
        public ProposalBreakdownStructureCommentCreated(ProposalBreakdownStructureComment comment)
        {
			if (comment == null) throw new ArgumentNullException(nameof(comment));

			Comment = comment;
		}

        public ProposalBreakdownStructureComment Comment { get; private set; }
	}
}
