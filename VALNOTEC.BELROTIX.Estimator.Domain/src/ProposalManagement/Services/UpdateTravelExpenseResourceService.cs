/*
 * Assigns a resource to one expense of a travel item. UpdateAsync checks its arguments and
 * resolves the expense in the travel expense library and the resource in the resource library of
 * travel.Proposal. It then assigns a ResourceInfo built from the found resource's id and input
 * type. An unknown expense throws TravelExpenseDefinitionNotFoundException and an unknown resource
 * throws ResourceNotFoundException, both before the travel item is modified.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelExpenseResourceService : IUpdateTravelExpenseResourceService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelExpenseResourceService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public async System.Threading.Tasks.Task UpdateAsync(Model.Travel travel, EntityId expense, EntityId resource)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            if (expense == null)
            {
                throw new System.ArgumentNullException(nameof(expense));
            }

            if (resource == null)
            {
                throw new System.ArgumentNullException(nameof(resource));
            }

            var expenseLibrary = await this.provider.GetService
                <Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var expenseData = expenseLibrary.GetExpenseDefinitionBy(expense) ??
                              throw new Model.TravelExpenseDefinitionNotFoundException(expense);

            var library = await this.provider.GetService
                <Model.IResourceLibraryRepository>().
                FindByProposalAsync(travel.Proposal);

            var unique = library.GetResourceBy(resource) ??
                              throw new Model.ResourceNotFoundException(resource);

            // This is the counterpart of the removal service, which assigns ResourceInfo.Empty to
            // the same expense slot instead of a built value.
            travel.AssignResource(expenseData.Id, 
                Model.ResourceInfo.Create(unique.Id.Value, unique.InputType.Value, false));
        }
    }
}
