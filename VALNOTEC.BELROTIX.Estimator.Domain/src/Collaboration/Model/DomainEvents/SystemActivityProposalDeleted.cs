/*
 * Collaboration event over a Proposal with SystemEventInfo that also takes a caller-supplied
 * Timestamp for the deletion.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class SystemActivityProposalDeleted : CollaborationEvent<Proposal, SystemEventInfo>
	{
		public SystemActivityProposalDeleted(Proposal proposal, StandardName userName,
									SystemEventInfo eventInfo, Timestamp sourceTimestamp)
			: base(proposal, userName, eventInfo)
		{
			// This runs after the base constructor, so sourceTimestamp replaces any Timestamp the
			// base assigned.
			Timestamp = sourceTimestamp;
		}
	}
}
