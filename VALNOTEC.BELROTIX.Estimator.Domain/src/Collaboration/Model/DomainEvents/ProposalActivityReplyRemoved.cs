/*
 * Event for a reply removed from a proposal comment, keeping the parent comment and the removed
 * reply with the proposal, user and event info.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityReplyRemoved : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityReplyRemoved(ProposalComment comment, ProposalReply reply, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Comment is checked before reply; either null throws ArgumentNullException naming
			// that parameter, and nothing is assigned.
			if (comment == null) { throw new ArgumentNullException("comment"); }
			if (reply == null) { throw new ArgumentNullException("reply"); }
			Comment = comment;
			Reply = reply;
		}

		public ProposalComment Comment { get; private set; }
		public Reply Reply { get; private set; }
	}
}
