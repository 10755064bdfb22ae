/*
 * Copies one local resource custom field, with its values, into a target proposal under a name and
 * position given by the caller. Dependencies come from the service provider on each call. Two
 * checks throw before anything is built. The name must not already belong to a local resource
 * custom field of the target, and it must not belong to a resource field in the target proposal's
 * resource field library. Each value is recreated with an id mapped through the relocator's
 * LocalFields.Values and keeps its name and description. The field itself keeps the source
 * SortOrder. The copy goes to the repository's Create and is returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyLocalResourceCustomFieldService : ICopyLocalResourceCustomFieldService
    {
        private readonly IServiceProvider provider;

        public CopyLocalResourceCustomFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<LocalResourceCustomField> Copy(LocalResourceCustomField sourceField, EntityId targetProposal, string name, byte position)
        {
            if (sourceField is null)
                throw new ArgumentNullException(nameof(sourceField));

            if (targetProposal is null)
                throw new ArgumentNullException(nameof(targetProposal));

            if (name is null)
                throw new ArgumentNullException(nameof(name));

            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();
            var rfRepository = provider.GetService<IResourceFieldLibraryRepository>();

            var relocator = provider.GetService<ProposalRelocator>();

            if (await repository.ExistsAsync(targetProposal, name))
                throw new DuplicatedCustomResourceFieldException(name);

            // The whole library for the target proposal is loaded and searched by name. A hit
            // means a library resource field already uses the name, which raises a different
            // exception from the duplicate check above.
            if ((await rfRepository.FindByProposalAsync(targetProposal)).GetResourceFieldBy(name) != null)
                throw new CustomResourceFieldNameExistsAsSourceResourceFieldNameException(name);

            var copy = LocalResourceCustomField.Factory.Create(new EntityId(relocator.LocalFields.Relocate(sourceField.Id.Value)), targetProposal, name, sourceField.SortOrder, position);
            foreach (var sourceValue in sourceField.GetValues())
            {
                var targetValue = LocalResourceCustomFieldValue.Factory.Create(new EntityId(relocator.LocalFields.Values.Relocate(sourceValue.Id.Value)), sourceValue.Name);
                targetValue.UpdateDescription(sourceValue.Description);
                copy.AddValue(targetValue);
            }

            repository.Create(copy);
            return copy;
        }
    }
}
