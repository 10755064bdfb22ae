/*
 * Removes a resource field from a travel item as a whole. RemoveAsync loads the resource field
 * library of travel.Proposal and resolves the definition id in it. It then calls the
 * single-argument Travel.RemoveResourceField with the found field's id. An unknown definition
 * throws ResourceFieldNotFoundException before the travel is changed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveTravelResourceFieldService : IRemoveTravelResourceFieldService
    {
        private readonly IServiceProvider provider;

        public RemoveTravelResourceFieldService(IServiceProvider provider)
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

            var resourceFieldLibrary = await this.provider.GetService
                <Model.IResourceFieldLibraryRepository>().
                FindByProposalAsync(travel.Proposal);

            var resourceField = resourceFieldLibrary.GetResourceFieldBy(definition) ??
                              throw new Model.ResourceFieldNotFoundException(definition);

            // The one-argument overload is used here, whereas the expense-level removal service
            // also passes an expense id.
            travel.RemoveResourceField(resourceField.Id);
        }
    }
}
