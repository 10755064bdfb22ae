/*
 * Builds one password-bearing user after asking the repository whether the email is already in
 * use. A taken email throws DuplicatedEmailException before any user is built.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public sealed class CreateBELROTIXUserService : ICreateBELROTIXUserService
    {
        private readonly IUserRepository repository;

        public CreateBELROTIXUserService(IUserRepository repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            this.repository = repository;
        }

        public async Task<User> CreateAsync(
            EmailAddress email,
            StandardName name,
            Password password,
            EntityId securityRoleId,
            bool disabled)
        {
            if (await repository.ExistsAsync(email))
            {
                throw new DuplicatedEmailException(email);
            }

            // The id comes from EntityId.NextId here, while the batch service takes ids from its
            // input. The user is returned, and this method does not call repository.Create.
            return User.Factory.Create(EntityId.NextId(), email, name, password, securityRoleId, disabled);
        }
    }
}
