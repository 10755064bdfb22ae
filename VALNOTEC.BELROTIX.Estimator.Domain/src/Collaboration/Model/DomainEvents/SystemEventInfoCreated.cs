/*
 * Carries a newly created SystemEventInfo. A null argument throws ArgumentNullException, and the
 * property is fixed after construction.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class SystemEventInfoCreated : DomainEvent
	{
		public SystemEventInfoCreated(SystemEventInfo eventInfo)
		{
			if (eventInfo == null) throw new ArgumentNullException("eventInfo");

			EventInfo = eventInfo;
		}

		public SystemEventInfo EventInfo { get; private set; }
	}
}
