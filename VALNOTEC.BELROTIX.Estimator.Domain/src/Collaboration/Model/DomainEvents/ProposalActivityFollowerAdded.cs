/*
 * Event for a follower joining a proposal's activity feed, keeping the Follower that was added;
 * the proposal is passed to the base twice, as subject and last argument.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityFollowerAdded : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityFollowerAdded(Follower follower, Proposal proposal, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			if (follower == null) { throw new ArgumentNullException("follower"); }
			Follower = follower;
		}

		public Follower Follower { get; private set; }
	}
}
