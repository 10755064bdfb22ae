/*
 * Removes one local resource field from an alias and then re-verifies the alias name and identity.
 * The field is looked up by its definition id before the alias is touched, so an unknown
 * definition throws and leaves the alias unchanged.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveResourceAliasLocalResourceFieldService : BaseResourceAliasIdentityVerificationService, IRemoveResourceAliasLocalFieldService
    {
        public RemoveResourceAliasLocalResourceFieldService(IServiceProvider provider) : base(provider)
        {

        }

        async public Task RemoveAsync(ResourceAlias alias, EntityId definition)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            if (definition == null)
                throw new ArgumentNullException(nameof(definition));

            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();
            // A missing local field throws here, before any change to the alias.
            var local = (await repository.FindByAsync(definition)) ??
                throw new InvalidOperationException("Local field not found.");

            // The id of the found field record is removed, not the definition id the caller
            // passed.
            alias.RemoveLocalResourceField(local.Id);

            await base.VerifyNameIdentityAsync(alias);
        }
    }
}
