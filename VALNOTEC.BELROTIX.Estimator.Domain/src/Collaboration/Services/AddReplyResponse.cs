/*
 * Carries the reply created by AddReplyService and a flag telling whether that call also added the
 * author as a feed follower. The reply must not be null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class AddReplyResponse<T> where T : Reply
	{
		public AddReplyResponse(T reply, bool followerAdded)
		{
			if (reply == null)
			{
				throw new ArgumentNullException(nameof(reply));
			}

			this.Reply = reply;
			this.FollowerAdded = followerAdded;
		}

		public T Reply { get; private set; }

		public bool FollowerAdded { get; private set; }
	}
}
