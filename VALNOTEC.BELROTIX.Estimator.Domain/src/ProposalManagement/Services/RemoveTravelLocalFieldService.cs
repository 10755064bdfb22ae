/*
 * Removes a local resource field from a travel item. RemoveAsync resolves the definition id
 * through the local resource custom field repository, looking it up by id directly rather than
 * through a proposal library. It then passes the found field's id to
 * Travel.RemoveLocalResourceField.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveTravelLocalFieldService : IRemoveTravelLocalFieldService
    {
        private readonly IServiceProvider provider;

        public RemoveTravelLocalFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public async System.Threading.Tasks.Task RemoveAsync(Model.Travel travel, EntityId definition)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            if (definition == null)
            {
                throw new System.ArgumentNullException(nameof(definition));
            }

            // A missing definition throws InvalidOperationException rather than a domain not-found
            // exception like the library-based services, so handlers for those types do not catch
            // it.
            var localResourceField = await this.provider.GetService<Model.ILocalResourceCustomFieldRepository>()
                                         .FindByAsync(definition)
                                     ?? throw new System.InvalidOperationException("Local Field not found.");

            travel.RemoveLocalResourceField(localResourceField.Id);
        }
    }
}
