/*
 * Event for a change to a proposal's lock state; IsLocked keeps the flag passed in, alongside the
 * proposal, user and event info given to the base.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalLockStatusUpdated : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalLockStatusUpdated(Proposal proposal, bool isLocked, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			IsLocked = isLocked;
		}

		public bool IsLocked { get; private set; }
	}
}
