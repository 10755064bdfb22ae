/*
 * Creates password-bearing users in bulk from caller-supplied data, each with the id given in its
 * input. Each entry is checked for an existing email, built through User.Factory.Create and passed
 * to the repository's Create. Any exception on one entry is recorded as a failure carrying that
 * entry's id and the exception message, and the loop moves on to the next entry. The result lists
 * created users and failures in input order, and NotFound is left unassigned.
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
    /// Input for one batch entry, read-only from outside. Its id is chosen by the caller rather
    /// than generated, and it labels the entry's failure result.
    /// </summary>
    public sealed class CreateInnerBatchBELROTIXUserData
    {
        public EntityId Id { get; private set; }

        public EmailAddress Email { get; private set; }

        public StandardName Name { get; private set; }

        public Password Password { get; private set; }

        public EntityId SecurityRoleId { get; private set; }

        public bool Disabled { get; private set; }

        public CreateInnerBatchBELROTIXUserData(
            EntityId id,
            EmailAddress email,
            StandardName name,
            Password password,
            EntityId securityRoleId,
            bool disabled)
        {
            Id = id;
            Email = email;
            Name = name;
            Password = password;
            SecurityRoleId = securityRoleId;
            Disabled = disabled;
        }
    }

    public sealed class CreateBatchBELROTIXUserService : ICreateBatchBELROTIXUserService
    {
        private readonly IServiceProvider provider;

        public CreateBatchBELROTIXUserService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> CreateBatchAsync(
            CreateInnerBatchBELROTIXUserData[] users)
        {
            if (users == null)
            {
                throw new ArgumentNullException(nameof(users));
            }

            // The repository is resolved once per call and shared by every entry in the batch.
            IUserRepository userRepository = provider.GetService<IUserRepository>();
            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (CreateInnerBatchBELROTIXUserData user in users)
            {
                try
                {
                    // Throwing here, rather than adding to failed directly, sends the duplicate
                    // through the same catch, so its failure carries the exception's message.
                    if (await userRepository.ExistsAsync(user.Email))
                    {
                        throw new DuplicatedEmailException(user.Email);
                    }

                    User userDomain = User.Factory.Create(
                        id: user.Id,
                        email: user.Email,
                        name: user.Name,
                        password: user.Password,
                        securityRoleId: user.SecurityRoleId,
                        disabled: user.Disabled);

                    // Create is not awaited. The success entry is added only if neither the
                    // factory nor Create threw.
                    userRepository.Create(userDomain);

                    success.Add(new DomainSuccessResult(userDomain));
                }
                catch (Exception e)
                {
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
