/*
 * Event for a comment added to the system activity feed; it uses CollaborationEvent with
 * SystemEventInfo and a three-argument base call, so there is no separate proposal argument.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class SystemActivityCommentCreated : CollaborationEvent<SystemActivityFeed, SystemEventInfo>
	{
		public SystemActivityCommentCreated(SystemComment comment, SystemActivityFeed source, StandardName userName, SystemEventInfo eventInfo)
			: base(source, userName, eventInfo)
		{
			// A null comment throws.
			if (comment == null) { throw new ArgumentNullException("comment"); }
			Comment = comment;
		}

		public SystemComment Comment { get; private set; }
	}
}
