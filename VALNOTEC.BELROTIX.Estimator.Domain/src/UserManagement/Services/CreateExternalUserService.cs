/*
 * Builds a single user that carries an external id after asking the repository whether its email
 * or its external id is already taken. The email check runs first, so it decides which exception
 * is thrown when both clash.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public sealed class CreateExternalUserService : ICreateExternalUserService
    {
        private readonly IUserRepository repository;

        public CreateExternalUserService(IUserRepository repository)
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
            EntityId securityRoleId,
            bool disabled,
            UserExternalId externalId)
        {
            if(await repository.ExistsAsync(email))
            {
                throw new DuplicatedEmailException(email);
            }

            if(await repository.ExistsAsync(externalId))
            {
                throw new DuplicatedExternalIdException(externalId);
            }

            // The new user's id comes from EntityId.NextId. The user is returned without this
            // method calling repository.Create.
            return User.Factory.CreateExternal(EntityId.NextId(), email, name, externalId, securityRoleId, disabled);
        }
    }
}
