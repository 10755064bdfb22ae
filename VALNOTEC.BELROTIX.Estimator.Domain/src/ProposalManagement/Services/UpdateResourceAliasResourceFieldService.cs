/*
 * Sets a resource alias's resource field and field value from the proposal's resource field
 * library, then runs the inherited name identity check. The field is found by definition id in the
 * library loaded for the alias's proposal. The value is then found within that field, so a value
 * id that belongs to another field throws ResourceFieldValueNotFoundException. If either lookup
 * fails, it throws before the alias is changed.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceAliasResourceFieldService : BaseResourceAliasIdentityVerificationService, IUpdateResourceAliasResourceFieldService
    {
        public UpdateResourceAliasResourceFieldService(IServiceProvider provider) : base(provider) { }

        public async Task UpdateAsync(ResourceAlias alias, Estimator.SharedKernel.ValueObjects.EntityId definition, Estimator.SharedKernel.ValueObjects.EntityId value)
        {
            if (alias is null)
                throw new ArgumentNullException(nameof(alias));

            if (definition is null)
                throw new ArgumentNullException(nameof(definition));

            if (value is null)
                throw new ArgumentNullException(nameof(value));

            var repository = provider.GetService<IResourceFieldLibraryRepository>();
            var field = (await repository.FindByProposalAsync(alias.Proposal)).GetResourceFieldBy(definition) ?? throw new ResourceFieldNotFoundException(definition);
            var fieldValue = field.GetValueBy(value) ?? throw new ResourceFieldValueNotFoundException(value);
            // Only the two ids are stored on the alias.
            alias.AssignResourceField(ResourceFieldInfo.Create(field.Id, fieldValue.Id));
            await VerifyNameIdentityAsync(alias);
        }
    }
}
