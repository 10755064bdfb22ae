/*
 * Carries the TaskEventInfo that was deleted. The constructor rejects null, and the private setter
 * keeps the value fixed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class TaskEventInfoDeleted : DomainEvent
	{
		public TaskEventInfoDeleted(TaskEventInfo eventInfo)
		{
			if (eventInfo == null) throw new ArgumentNullException("eventInfo");
			
			EventInfo = eventInfo;
		}

		public TaskEventInfo EventInfo { get; private set; }
	}
}
