/*
 * Removes a user from the followers of an activity feed of type T. RemoveFollowerAsync forwards to
 * the virtual RemoveFollowerAsyncCore, which validates its arguments, loads the user through
 * IUserRepository, and throws UserNotFoundException for an unknown id. Unlike AddFollowerService,
 * it does not check whether the user is disabled.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public class RemoveFollowerService<T> : IRemoveFollowerService<T>
		where T : ActivityFeed
	{
		private readonly IUserRepository repository;

		public RemoveFollowerService(IUserRepository repository)
		{
			if (repository == null)
			{
				throw new ArgumentNullException(nameof(repository));
			}

			this.repository = repository;
		}

		public async Task RemoveFollowerAsync(T activity, EntityId follower)
		{
			await this.RemoveFollowerAsyncCore(activity, follower);
		}

		protected virtual async Task RemoveFollowerAsyncCore(T activity,
			EntityId follower)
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

			Follower oldFollower = new Follower(user.Id, user.Name);

			// A user who is not following causes no error. The method just returns, so a second
			// removal for the same user changes nothing.
			if(!activity.HasFollower(oldFollower))
            {
				return;
            }

			activity.Remove(oldFollower);
		}
	}
}
