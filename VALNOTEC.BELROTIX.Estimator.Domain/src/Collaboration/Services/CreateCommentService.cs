/*
 * Creates a comment for an activity feed. The author is loaded from IUserRepository, must exist
 * and must not be disabled, and is added as a feed follower if not one already. The
 * subclass-supplied CreateComment then builds the comment from the feed, the input and the user.
 * The comment is returned in the response and is not added to the feed by this class.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public abstract class CreateCommentService<TActivityFeed, TComment> :
		ICreateCommentService<TActivityFeed, TComment>
		where TActivityFeed : ActivityFeed
	{
		private readonly IUserRepository repository;

		public CreateCommentService(IUserRepository repository)
		{
			if(repository == null)
            {
				throw new ArgumentNullException(nameof(repository));
            }

			this.repository = repository;
		}

		public async Task<CreateCommentResponse<TComment>>
			CreateCommentAsync(TActivityFeed activity, CommentReplyInfo info)
		{
			return await CreateCommentAsyncCore(activity, info);
		}

		protected virtual async Task<CreateCommentResponse<TComment>>
			CreateCommentAsyncCore(TActivityFeed activity, CommentReplyInfo info)
		{
			if (activity == null)
			{
				throw new ArgumentNullException(nameof(activity));
			}

			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			// Becomes true only when this call added the author. A user who already follows the
			// feed gets false, for example on their second comment.
			bool followerAdded = false;

			User user = await this.repository.FindByIdAsync(info.Collaborator);

			if (user == null)
			{
				throw new UserNotFoundException(info.Collaborator);
			}

			if (user.IsDisabled)
			{
				throw new UserDisabledException(user);
			}

			Follower follower = new Follower(info.Collaborator, user.Name);

			if (!activity.HasFollower(follower))
			{
				activity.Add(follower);

				followerAdded = true;
			}

			TComment comment = CreateComment(activity, info, user);

			return new CreateCommentResponse<TComment>(comment, followerAdded);
		}

		protected abstract TComment CreateComment(TActivityFeed activityFeed,
			CommentReplyInfo info, User user);
	}
}
