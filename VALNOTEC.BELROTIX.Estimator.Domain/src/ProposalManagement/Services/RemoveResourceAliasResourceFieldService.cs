/*
 * Removes one library resource field from an alias and then re-verifies the alias name and
 * identity. The definition id is resolved against the resource field library of the alias's
 * proposal.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveResourceAliasResourceFieldService : BaseResourceAliasIdentityVerificationService, IRemoveResourceAliasResourceFieldService
    {
        public RemoveResourceAliasResourceFieldService(IServiceProvider provider) : base(provider)
        {

        }

        async public Task RemoveAsync(ResourceAlias alias, EntityId definition)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            if (definition == null)
                throw new ArgumentNullException(nameof(definition));

            var repository = provider.GetService<IResourceFieldLibraryRepository>();
            var fields = await repository.FindByProposalAsync(alias.Proposal);
            // An unknown definition throws with no message, before any change to the alias.
            var field = fields.GetResourceFieldBy(definition) ?? throw new InvalidOperationException();

            // The resolved field's id is removed, not the definition id the caller passed.
            alias.RemoveResourceField(field.Id);

            await base.VerifyNameIdentityAsync(alias);
        }
    }
}
