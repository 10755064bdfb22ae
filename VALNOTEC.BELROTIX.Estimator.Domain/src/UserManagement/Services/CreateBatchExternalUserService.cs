/*
 * Creates users that carry an external id instead of a password, in bulk, each with the id
 * supplied in its input. For each entry the repository is asked first whether the email exists and
 * then whether the external id does. The user is then built with User.Factory.CreateExternal and
 * passed to the repository's Create. Any exception for an entry becomes a failure carrying the
 * entry id and the message, and processing continues with the next entry.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    /// <summary>
    /// Read-only input for one entry. It has no password field, and its ExternalId is checked for
    /// duplicates as well as its Email.
    /// </summary>
    public sealed class CreateInnerBatchWindowsUserData
    {
        public EntityId Id { get; private set; }

        public EmailAddress Email { get; private set; }

        public StandardName Name { get; private set; }

        public EntityId SecurityRoleId { get; private set; }

        public bool Disabled { get; private set; }

        public UserExternalId ExternalId { get; private set; }

        public CreateInnerBatchWindowsUserData(
            EntityId id,
            EmailAddress email,
            StandardName name,
            EntityId securityRoleId,
            bool disabled,
            UserExternalId externalId)
        {
            Id = id;
            Email = email;
            Name = name;
            SecurityRoleId = securityRoleId;
            Disabled = disabled;
            ExternalId = externalId;
        }
    }

    public sealed class CreateBatchExternalUserService : ICreateBatchExternalUserService
    {
        private readonly IServiceProvider provider;

        public CreateBatchExternalUserService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> CreateBatchAsync(
            CreateInnerBatchWindowsUserData[] users)
        {
            if (users == null)
            {
                throw new ArgumentNullException(nameof(users));
            }

            IUserRepository userRepository = provider.GetService<IUserRepository>();
            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (CreateInnerBatchWindowsUserData user in users)
            {
                try
                {
                    if (await userRepository.ExistsAsync(user.Email))
                    {
                        throw new DuplicatedEmailException(user.Email);
                    }

                    // This check runs only when the email was free. An entry whose email and
                    // external id both already exist therefore fails with the
                    // DuplicatedEmailException message, not this one.
                    if(await userRepository.ExistsAsync(user.ExternalId))
                    {
                        throw new DuplicatedExternalIdException(user.ExternalId);
                    }

                    User userDomain = User.Factory.CreateExternal(
                        id: user.Id,
                        email: user.Email,
                        name: user.Name,
                        externalId: user.ExternalId,
                        securityRoleId: user.SecurityRoleId,
                        disabled: user.Disabled);

                    // The call is not awaited. Reaching the next line means neither the factory
                    // nor Create threw for this entry.
                    userRepository.Create(userDomain);

                    success.Add(new DomainSuccessResult(userDomain));
                }
                catch (Exception e)
                {
                    // Catching every exception lets one bad entry fail alone. Earlier entries stay
                    // in success, and later ones are still processed.
                    failed.Add(new DomainFailResult(user.Id, e.Message));
                }
            }
            return new BatchDomainResult()
            {
                Success = success,
                Failed = failed
            };
        }
    }
}
