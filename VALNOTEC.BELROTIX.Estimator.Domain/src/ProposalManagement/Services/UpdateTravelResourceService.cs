/*
 * Assigns a library resource to a travel item. The resource id is looked up in the resource
 * library of the travel's proposal, fetched through the service provider per call. An unknown id
 * throws ResourceNotFoundException and leaves the travel unchanged.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelResourceService : IUpdateTravelResourceService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelResourceService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(Travel travel, EntityId resource)
        {
            if (travel is null)
            {
                throw new ArgumentNullException(nameof(travel));
            }

            if (resource is null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            // The library is loaded and searched in one expression. The resulting resource
            // supplies both the id and the input type that are stored on the travel.
            Resource other = (await provider.GetService<IResourceLibraryRepository>().FindByProposalAsync(travel.Proposal)).GetResourceBy(resource) ?? throw new ResourceNotFoundException(resource);
            // The input type is copied from the library resource, and the assignment is marked as
            // not conflicted.
            travel.AssignResource(ResourceInfo.Create(other.Id.Value, other.InputType.Value, conflicted: false));
        }
    }
}
