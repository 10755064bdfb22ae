/*
 * Event for a follower leaving a proposal's activity feed, keeping the removed Follower together
 * with the proposal, user and event info given to the base.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityFollowerRemoved : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityFollowerRemoved(Follower follower, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Throws on a null follower, so Follower is always set once construction succeeds.
			if (follower == null) { throw new ArgumentNullException("follower"); }
			Follower = follower;
		}

		public Follower Follower { get; private set; }
	}
}
