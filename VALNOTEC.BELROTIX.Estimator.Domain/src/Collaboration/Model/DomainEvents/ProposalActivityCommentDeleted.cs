/*
 * Event recording the removal of a comment from a proposal's activity, keeping the deleted
 * comment; the proposal is both the subject and the last base argument.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityCommentDeleted : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityCommentDeleted(ProposalComment comment, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Null is rejected, so Comment is non-null on every constructed instance.
			if (comment == null) { throw new ArgumentNullException("comment"); }
			Comment = comment;
		}

		public ProposalComment Comment { get; private set; }
	}
}
