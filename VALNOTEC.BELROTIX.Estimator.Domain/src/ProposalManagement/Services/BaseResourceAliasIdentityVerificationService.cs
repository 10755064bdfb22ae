/*
 * Gives derived services one shared duplicate-name check for a resource alias. It asks the
 * verification service from the injected provider and turns a duplicated-name result into an
 * exception.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public abstract class BaseResourceAliasIdentityVerificationService
    {
        protected readonly IServiceProvider provider;

        public BaseResourceAliasIdentityVerificationService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Completes normally when the name is free. The verification service is looked up again on
        /// every call, and a duplicate ends the call with ResourceAliasDuplicatedException, which
        /// carries the alias and the full verification result.
        /// </summary>
        public async Task VerifyNameIdentityAsync(ResourceAlias alias)
        {
            IVerifyResourceAliasIdentityService factory = provider.GetService<IVerifyResourceAliasIdentityService>();

            ResourceAliasVerificationResult result = await factory.IsDuplicatedAsync(alias);
            if (result.IsNameDuplicated)
            {
                throw new ResourceAliasDuplicatedException(alias, result);
            }
        }
    }
}
