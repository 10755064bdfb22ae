using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Context
{
	/// <summary>
	/// Puts the context of one call on the dispatcher: the stored user, with the user's access
	/// tags as tag provider.
	/// </summary>
	public static class DomainDispatcherExtensions
	{
		public static async Task<DomainContext> UseDomainContextAsync(this IDomainDispatcher dispatcher,
			IServiceProvider provider, EntityId session, EntityId userId, ZoneInfo zone)
		{
			if (dispatcher == null)
			{
				throw new ArgumentNullException(nameof(dispatcher));
			}

			if (userId == null)
			{
				throw new ArgumentNullException(nameof(userId));
			}

			var user = await provider.GetService<IUserRepository>().FindByIdAsync(userId) ??
				throw new UserNotFoundException(userId);
			var taggable = await provider.GetService<ITaggableUserRepository>().FindBySourceAsync(userId) ??
				throw new TaggableUserNotFoundException(userId);

			var context = new DomainContext(session, user, taggable, zone);
			dispatcher.Context = context;

			return context;
		}
	}
}
