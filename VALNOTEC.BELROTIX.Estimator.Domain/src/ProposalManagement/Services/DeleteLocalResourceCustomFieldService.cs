/*
 * Deletes one local resource custom field definition, but only after the use verification service
 * reports that no alias references it. The removal itself is delegated to
 * LocalResourceCustomField.Delete together with the caller's onDelete callback. No repository is
 * touched here, so persisting the change is left to that callback or the caller.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    ///<inheritdoc cref="IDeleteLocalResourceCustomFieldService"/>
    public sealed class DeleteLocalResourceCustomFieldService : IDeleteLocalResourceCustomFieldService
    {
        private readonly IServiceProvider provider;

        ///<inheritdoc cref="IDeleteLocalResourceCustomFieldService(IServiceProvider)"/>
        public DeleteLocalResourceCustomFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task DeleteAsync(LocalResourceCustomField definition, Action<LocalResourceCustomField> onDelete)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }
            if (onDelete == null)
            {
                throw new ArgumentNullException(nameof(onDelete));
            }
            var verificationService = provider.GetService<IEntityUseVerificationService>();

            // A field in use raises an exception before Delete runs, so onDelete is never invoked
            // for it.
            if (await verificationService.IsLocalResourceCustomFieldDefinitionUsedInAnyAlias(definition))
            {
                throw new CustomResourceFieldIsUsedException(definition);
            }
            LocalResourceCustomField.Delete(definition, onDelete);
        }
    }
}
