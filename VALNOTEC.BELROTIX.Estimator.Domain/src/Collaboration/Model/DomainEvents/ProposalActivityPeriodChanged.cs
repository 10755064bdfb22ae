/*
 * Event for a change to a proposal's period, recording the prior value either as a full Period or
 * as a bare DurationValue, and exposing which form was given.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityPeriodChanged : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityPeriodChanged(Proposal proposal, Period previous, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			if (previous == null) { throw new ArgumentNullException("previous"); }
			Previous = previous;
			// Derived here, so PreviousDuration is set by both constructors.
			PreviousDuration = previous.GetDuration();
		}

		public ProposalActivityPeriodChanged(Proposal proposal, DurationValue previous,  StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// This overload leaves Previous null.
			if (previous == null) { throw new ArgumentNullException("previous"); }
			PreviousDuration = previous;
		}

		public Period Previous { get; private set; }
		public DurationValue PreviousDuration { get; private set; }
		
		/// <summary>
		/// A Period-based event has Previous set and gives false; a DurationValue-based one gives
		/// true.
		/// </summary>
		public bool Switched => Previous == null;
	}
}
