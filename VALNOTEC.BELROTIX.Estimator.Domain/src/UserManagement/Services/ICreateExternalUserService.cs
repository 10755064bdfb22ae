using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface ICreateExternalUserService
    {
        /// <summary>
        /// No password is taken here, unlike the BELROTIX variant; the user is identified by the
        /// external id.
        /// </summary>
        Task<User> CreateAsync(EmailAddress email, StandardName name, EntityId securityRoleId, bool disabled,
            UserExternalId externalId);
    }
}
