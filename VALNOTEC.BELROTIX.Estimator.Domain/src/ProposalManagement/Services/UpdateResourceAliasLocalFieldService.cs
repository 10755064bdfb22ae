/*
 * Assigns a local custom field and one of its values to a resource alias, then re-checks the alias
 * name through the base class. The value is resolved only within the field found for the given
 * definition, and the field and value IDs are stored together.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceAliasLocalFieldService
        :BaseResourceAliasIdentityVerificationService
        , IUpdateResourceAliasLocalFieldService
    {
        public UpdateResourceAliasLocalFieldService(IServiceProvider provider)
            : base(provider)
        {

        }

        /// <summary>
        /// Throws ArgumentNullException for a null alias, definition or value before anything is
        /// loaded.
        /// </summary>
        public async Task UpdateAsync(
            ResourceAlias alias, EntityId definition, EntityId value)
        {
            if (alias is null)
            {
                throw new ArgumentNullException(nameof(alias));
            }
            if (definition is null)
            {
                throw new ArgumentNullException(nameof(definition));
            }
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // Loads the local field by its definition ID and raises InvalidOperationException when
            // the repository returns null.
            LocalResourceCustomField localField = await this.provider.GetService<ILocalResourceCustomFieldRepository>()
                .FindByAsync(definition)
                ?? throw new InvalidOperationException("Local field not found.");
            // Searches only the values owned by this field, so a value ID that belongs to another
            // field is reported as not found.
            LocalResourceCustomFieldValue selectedValue = localField.FindValue(value)
                ?? throw new InvalidOperationException("Local field value not found.");

            alias.AssignLocal(LocalResourceFieldInfo.Create(localField.Id, selectedValue.Id));
            // Name verification sees the alias with the new local field already assigned.
            await VerifyNameIdentityAsync(alias);
        }
    }
}
