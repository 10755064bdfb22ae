/*
 * Event for a proposal rename, keeping the previous ProposalName; the new name is not stored here,
 * only the proposal itself reaches the base.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityRenamed : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityRenamed(Proposal proposal, ProposalName previous, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// A null previous name throws, so Previous is always set.
			if (previous == null) { throw new ArgumentNullException("previous"); }
			Previous = previous;
		}

		public ProposalName Previous { get; private set; }
	}
}
