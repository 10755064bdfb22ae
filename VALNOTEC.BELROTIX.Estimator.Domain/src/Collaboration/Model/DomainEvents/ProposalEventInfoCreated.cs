/*
 * Plain DomainEvent, not a collaboration event, announcing that a ProposalEventInfo was created;
 * it carries only that info, which must be non-null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalEventInfoCreated : DomainEvent
	{
		public ProposalEventInfoCreated(ProposalEventInfo eventInfo)
		{
			if (eventInfo == null) { throw new ArgumentNullException("eventInfo"); }
			EventInfo = eventInfo;
		}

		public ProposalEventInfo EventInfo { get; private set; }
	}
}
