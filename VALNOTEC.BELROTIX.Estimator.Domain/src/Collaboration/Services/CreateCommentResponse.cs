/*
 * Returns a comment built by CreateCommentService together with a flag telling whether its author
 * was added as a feed follower. A null comment is rejected.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class CreateCommentResponse<TComment>
	{
		public CreateCommentResponse(TComment comment, bool followerAdded)
		{
			if (comment == null)
			{
				throw new ArgumentNullException(nameof(comment));
			}

			this.Comment = comment;
			this.FollowerAdded = followerAdded;
		}

		public TComment Comment { get; private set; }

		public bool FollowerAdded { get; private set; }
	}
}
