/*
 * Event for a reply added under a proposal comment, holding both the parent comment and the reply
 * along with the proposal, user and event info.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityReplyAdded : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityReplyAdded(ProposalComment comment, ProposalReply reply, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Both checks run before either property is assigned, so a null comment is reported
			// first even when reply is also null.
			if (comment == null) { throw new ArgumentNullException("comment"); }
			if (reply == null) { throw new ArgumentNullException("reply"); }
			Comment = comment;
			Reply = reply;
		}

		public ProposalComment Comment { get; private set; }
		public Reply Reply { get; private set; }
	}
}
