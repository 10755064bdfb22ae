/*
 * Repository for User with existence checks by email or external id, checks whether a given user
 * may take an email or external id, lookups by id, email, external id, security role or all, and
 * synchronous Create, Update and Delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public interface IUserRepository : IRepository
    {
        Task<bool> ExistsAsync(EmailAddress email);

        Task<bool> ExistsAsync(UserExternalId externalId);

        Task<bool> CanChangeEmailAsync(User user, EmailAddress email);

        Task<bool> CanChangeExternalIdAsync(User user, UserExternalId externalId);

        /// <summary>
        /// The cache parameter defaults to null, so callers may omit it.
        /// </summary>
        Task<User> FindByIdAsync(EntityId id, IUserCache cache = null);

        Task<User> FindByEmailAsync(EmailAddress email);

        Task<User> FindByExternalIdAsync(string externalId);

        Task<IEnumerable<User>> FindAllBySecurityRoleIdAsync(EntityId securityRoleId);

        Task<IEnumerable<User>> FindAllAsync();

        void Create(User user);

        void Update(User user);

        void Delete(User user);
    }
}
