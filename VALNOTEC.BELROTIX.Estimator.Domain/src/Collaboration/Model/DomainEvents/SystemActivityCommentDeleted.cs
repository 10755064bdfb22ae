/*
 * Event for a comment removed from the system activity feed, keeping the SystemComment; the feed
 * is the subject and no proposal is involved.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class SystemActivityCommentDeleted : CollaborationEvent<SystemActivityFeed, SystemEventInfo>
	{
		public SystemActivityCommentDeleted(SystemComment comment, SystemActivityFeed source, StandardName userName, SystemEventInfo eventInfo)
			: base(source, userName, eventInfo)
		{
			// Rejects null, so Comment is always set.
			if (comment == null) { throw new ArgumentNullException("comment"); }
			Comment = comment;
		}

		public SystemComment Comment { get; private set; }
	}
}
