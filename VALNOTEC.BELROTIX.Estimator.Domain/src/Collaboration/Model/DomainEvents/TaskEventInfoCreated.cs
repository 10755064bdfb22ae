/*
 * Carries a newly created TaskEventInfo. A null argument throws ArgumentNullException, and the
 * value is fixed after construction.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskEventInfoCreated : DomainEvent
	{
		public TaskEventInfoCreated(TaskEventInfo eventInfo)
		{
			if (eventInfo == null) throw new ArgumentNullException("eventInfo");
			
			EventInfo = eventInfo;
		}

		public TaskEventInfo EventInfo { get; private set; }
	}
}
