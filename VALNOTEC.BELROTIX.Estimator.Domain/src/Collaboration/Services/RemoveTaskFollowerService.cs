/*
 * Specializes the generic remove-follower service for task activity feeds, passing the user
 * repository to the base.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class RemoveTaskFollowerService : RemoveFollowerService<TaskActivityFeed>, IRemoveTaskFollowerService
    {
        public RemoveTaskFollowerService(IUserRepository repository)
            : base(repository)
        {
        }
    }
}
