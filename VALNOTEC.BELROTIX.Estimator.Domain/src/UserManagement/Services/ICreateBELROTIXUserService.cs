/*
 * Declares one async factory yielding a User from email, name, password, security role id and a
 * disabled flag.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface ICreateBELROTIXUserService
    {
        Task<User> CreateAsync(EmailAddress email, StandardName name, Password password, EntityId securityRoleId,
            bool disabled);
    }
}
