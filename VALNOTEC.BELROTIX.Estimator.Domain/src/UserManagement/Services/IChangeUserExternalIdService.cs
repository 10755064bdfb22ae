/*
 * Declares one async call taking a User and a UserExternalId, returning a plain Task.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface IChangeUserExternalIdService
    {
        Task ChangeUserExternalIdAsync(User user, UserExternalId externalId);
    }
}
