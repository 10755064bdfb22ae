/*
 * Counterpart announcing the deletion of a ProposalEventInfo; a plain DomainEvent holding only the
 * info object, rejecting null in the constructor.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalEventInfoDeleted : DomainEvent
	{
		public ProposalEventInfoDeleted(ProposalEventInfo eventInfo)
		{
			if (eventInfo == null) { throw new ArgumentNullException("eventInfo"); }
			EventInfo = eventInfo;
		}

		public ProposalEventInfo EventInfo { get; private set; }
	}
}
