/*
 * Renames an existing local resource custom field after checking the new name. The repository must
 * accept the name within the field's proposal, and when isProposal is true it must also not match
 * a standard field name in the proposal's resource field library. Each service is fetched from the
 * provider inside the call.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    ///<inheritdoc cref="IRenameLocalResourceCustomFieldService"/>
    public sealed class RenameLocalResourceCustomFieldService : IRenameLocalResourceCustomFieldService
    {
        /// <summary>
        /// Repositories are resolved from this provider on each call rather than injected directly.
        /// </summary>
        private readonly IServiceProvider provider;

        ///<inheritdoc cref="IRenameLocalResourceCustomFieldService(IServiceProvider)"/>
        public RenameLocalResourceCustomFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <inheritdoc />
        public async Task RenameAsync(LocalResourceCustomField definition, LocalResourceCustomFieldName name, bool isProposal = true)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();
            // The repository decides whether the name is free within the field's proposal,
            // excluding the field itself by id.
            if (!await repository.CanRenameAsync(definition.Proposal, definition.Id, name))
            {
                throw new DuplicatedCustomResourceFieldException(name);
            }
            if (isProposal)
            {
                // Clashes with the proposal's resource field library are checked only when
                // isProposal is true.
                var sourceResourceLibrary = await provider.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync((EntityId)definition.Proposal.Value);
                // The standard name is built from the raw name value, so a name matching a library
                // field is refused with its own exception rather than the duplicate one.
                if (sourceResourceLibrary.GetResourceFieldBy(new SharedKernel.ValueObjects.StandardName(name.Value)) != null)
                {
                    throw new CustomResourceFieldNameExistsAsSourceResourceFieldNameException(name);
                }
            }
            // Reached only after both checks pass, so a refused name leaves the definition
            // untouched by this method.
            definition.Rename(name);
        }
    }
}
