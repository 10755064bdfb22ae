/*
 * Event for a follower added to the system activity feed, carrying the Follower with the feed,
 * user and SystemEventInfo given to the three-argument base.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class SystemActivityFollowerAdded : CollaborationEvent<SystemActivityFeed, SystemEventInfo>
	{
		public SystemActivityFollowerAdded(Follower follower, SystemActivityFeed source, StandardName userName, SystemEventInfo eventInfo)
			: base(source, userName, eventInfo)
		{
			// A null follower throws.
			if (follower == null) { throw new ArgumentNullException("follower"); }
			Follower = follower;
		}

		public Follower Follower { get; private set; }
	}
}
