/*
 * Event for a change to a proposal's timescale, which is kept as a string.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalTimescaleChanged : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalTimescaleChanged(Proposal proposal, string timescale, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Stored without any check, so null or empty strings pass through unchanged.
			Timescale = timescale;
		}
		
		public string Timescale { get; private set; }
	}
}
