/*
 * Specializes AddFollowerService for SystemActivityFeed and inherits its user lookup,
 * disabled-user check and duplicate-follower guard unchanged.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class AddSystemFollowerService :
		AddFollowerService<SystemActivityFeed>, IAddSystemFollowerService
    {
		public AddSystemFollowerService(IUserRepository repository) :
			base(repository) { }
    }
}
