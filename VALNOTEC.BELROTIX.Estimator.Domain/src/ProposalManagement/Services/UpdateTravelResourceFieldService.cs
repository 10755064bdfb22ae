/*
 * Sets which resource field value a travel item carries, accepting only ids found in the resource
 * field library of the travel's proposal. The library repository is resolved from the service
 * provider on each call. The definition id selects a ResourceField, and the value id selects one
 * of that field's values. Each failed lookup throws its own not-found exception, and the travel
 * changes only after both succeed.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public sealed class UpdateTravelResourceFieldService : IUpdateTravelResourceFieldService
	{
        private readonly IServiceProvider provider;
        
        public UpdateTravelResourceFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(Travel travel, EntityId definition, EntityId value)
        {
            if (travel is null)
            {
                throw new ArgumentNullException(nameof(travel));
            }

            if (definition is null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The library is fetched for travel.Proposal, so lookups below run against that
            // proposal's fields.
            var resourceFields = await provider.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync(travel.Proposal);
            // A definition id with no matching field throws ResourceFieldNotFoundException before
            // any value lookup.
            ResourceField resourceField = resourceFields.GetResourceFieldBy(definition) ?? throw new ResourceFieldNotFoundException(definition);
            // The value id is looked up on the field just found, not across the whole library.
            ResourceFieldValue resourceFieldValue = resourceField.GetValueBy(value) ?? throw new ResourceFieldValueNotFoundException(value);
            // Assigned not conflicted; the field and value ids come from the library objects, not
            // the caller's ids.
            travel.AssignResourceField(ResourceFieldInfo.Create(resourceField.Id, resourceFieldValue.Id, conflicted: false));
        }
    }
}
