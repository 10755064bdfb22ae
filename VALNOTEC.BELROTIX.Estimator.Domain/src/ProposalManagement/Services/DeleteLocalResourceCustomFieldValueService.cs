/*
 * Removes one value from a local resource custom field definition after confirming that no alias
 * uses it. The change is applied to the in-memory definition and then announced through
 * OnDeleteValue; nothing is saved here.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{

    ///<inheritdoc cref="IDeleteLocalResourceCustomFieldValueService"/>
    public sealed class DeleteLocalResourceCustomFieldValueService : IDeleteLocalResourceCustomFieldValueService
    {
        private readonly IServiceProvider provider;

        ///<inheritdoc cref="IDeleteLocalResourceCustomFieldValueService(IServiceProvider)"/>
        public DeleteLocalResourceCustomFieldValueService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        ///<inheritdoc />
        public async Task DeleteValueAsync(LocalResourceCustomField definition, EntityId valueId)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }
            if (valueId == null)
            {
                throw new ArgumentNullException(nameof(valueId));
            }

            var value = definition.FindValue(valueId);
            // An id with no matching value in this definition ends the call quietly instead of
            // throwing, and the usage check is skipped.
            if (value == null) return;
            if (await provider.GetService<IEntityUseVerificationService>().IsLocalResourceCustomFieldValueUsedInAnyAlias(definition, value))
            {
                throw new CustomResourceFieldValueIsUsedException(value);
            }
            // The value object was captured by FindValue before removal, so it can still be handed
            // to OnDeleteValue after DeleteValue has taken it out of the definition.
            definition.DeleteValue(valueId);
            definition.OnDeleteValue(value);
        }
    }
}
