/*
 * Event raised when a comment is added to a proposal's activity; the proposal is passed to the
 * base both as the event subject and as the last argument.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityCommentCreated : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityCommentCreated(ProposalComment comment, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// A null comment is rejected here, after the base constructor has already run.
			if (comment == null) { throw new ArgumentNullException("comment"); }
			Comment = comment;
		}

		public ProposalComment Comment { get; private set; }
	}
}
