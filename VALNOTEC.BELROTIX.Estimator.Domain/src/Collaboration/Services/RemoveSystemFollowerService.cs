/*
 * Specializes the generic remove-follower service for system activity feeds, passing the user
 * repository to the base.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class RemoveSystemFollowerService : RemoveFollowerService<SystemActivityFeed>, IRemoveSystemFollowerService
    {
        public RemoveSystemFollowerService(IUserRepository repository)
            : base(repository)
        {
        }
    }
}
