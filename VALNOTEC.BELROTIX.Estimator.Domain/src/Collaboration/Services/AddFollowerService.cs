/*
 * Adds a user, looked up by id through IUserRepository, as a follower of an activity feed of type
 * T. AddFollowerAsync forwards to the virtual AddFollowerAsyncCore, so a subclass can replace the
 * core step. Unknown or disabled users raise exceptions before the feed is changed.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public class AddFollowerService<T> : IAddFollowerService<T> where T : ActivityFeed
	{
		private readonly IUserRepository repository;

		public AddFollowerService(IUserRepository repository)
		{
			if (repository == null)
			{
				throw new ArgumentNullException(nameof(repository));
			}

			this.repository = repository;
		}

		public async Task AddFollowerAsync(T activity, EntityId follower)
		{
			await this.AddFollowerAsyncCore(activity, follower);
		}

		protected virtual async Task AddFollowerAsyncCore(T activity, EntityId follower)
		{
			if (activity == null)
			{
				throw new ArgumentNullException(nameof(activity));
			}

			if (follower == null)
			{
				throw new ArgumentNullException(nameof(follower));
			}

			User user = await this.repository.FindByIdAsync(follower);

			if (user == null)
			{
				throw new UserNotFoundException(follower);
			}

			if (user.IsDisabled)
			{
				throw new UserDisabledException(user);
			}

			Follower newFollower = new Follower(user.Id, user.Name);

			// If the feed already reports this follower, it is left unchanged, so calling twice
			// for the same user adds the follower once.
			if (activity.HasFollower(newFollower))
			{
				return;
			}

			activity.Add(newFollower);
		}
	}
}
