/*
 * Event for a change to a proposal's duration, carrying the DurationAdjustment that was applied
 * together with the proposal, acting user and event info.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityDurationChanged : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityDurationChanged(Proposal proposal, DurationAdjustment adjustment, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// A null adjustment throws, so handlers can read Adjustment without checking it.
			if (adjustment == null) { throw new ArgumentNullException("adjustment"); }
			Adjustment = adjustment;
		}

		public DurationAdjustment Adjustment { get; private set; }
	}
}
