/*
 * Adds a reply to a comment on an activity feed in a fixed order: validate the arguments, load the
 * author from IUserRepository, make the author a feed follower if needed, build the reply through
 * the abstract CreateReply, and add it to the comment. Subclasses supply only the concrete reply
 * type. The result reports both the reply and whether a follower was added, so callers can act on
 * either change.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public abstract class AddReplyService<TActivityFeed, TComment, TReply> :
		IAddReplyService<TActivityFeed, TComment, TReply>
		where TActivityFeed : ActivityFeed
		where TComment : Comment<TReply>
		where TReply : Reply
	{
		private readonly IUserRepository repository;

		public AddReplyService(IUserRepository repository)
		{
			if(repository == null)
            {
				throw new ArgumentNullException(nameof(repository));
            }

			this.repository = repository;
		}

		public async Task<AddReplyResponse<TReply>> AddReplyAsync(TActivityFeed activity, TComment comment, CommentReplyInfo info)
		{
			return await AddReplyAsyncCore(activity, comment, info);
		}

		protected virtual async Task<AddReplyResponse<TReply>> AddReplyAsyncCore(TActivityFeed activity, TComment comment, CommentReplyInfo info)
		{
			if (activity == null)
			{
				throw new ArgumentNullException(nameof(activity));
			}

			if (comment == null)
			{
				throw new ArgumentNullException(nameof(comment));
			}

			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			// Stays false when the author already follows the feed. For example, a second reply by
			// the same user returns FollowerAdded false while still adding the reply to the
			// comment.
			bool followerAdded = false;

			User user =
				await this.repository.FindByIdAsync(info.Collaborator);

			if (user == null)
			{
				throw new UserNotFoundException(info.Collaborator);
			}

			if (user.IsDisabled)
			{
				throw new UserDisabledException(user);
			}

			Follower follower =
				new Follower(info.Collaborator, user.Name);

			if (!activity.HasFollower(follower))
			{
				activity.Add(follower);

				followerAdded = true;
			}

			TReply reply = CreateReply(info, user);

			comment.Add(reply);

			return new AddReplyResponse<TReply>(reply, followerAdded);
		}

		protected abstract TReply CreateReply(CommentReplyInfo info, User user);
	}
}
