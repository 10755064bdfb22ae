/*
 * Detaches one resource field from a single expense of a travel item. RemoveAsync checks its three
 * arguments and loads the proposal's travel expense library and resource field library through the
 * injected service provider. It resolves the expense id and the field definition id against those
 * libraries and passes the resolved ids to Travel.RemoveResourceField. A lookup that finds nothing
 * throws a not-found exception before the travel item is touched.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveTravelExpenseResourceFieldService : IRemoveTravelExpenseResourceFieldService
    {
        /// <summary>
        /// Source of the repositories, which are resolved from it inside each call rather than held
        /// as fields.
        /// </summary>
        private readonly IServiceProvider provider;

        public RemoveTravelExpenseResourceFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public async System.Threading.Tasks.Task RemoveAsync(Model.Travel travel, EntityId expense, EntityId definition)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            if (expense == null)
            {
                throw new System.ArgumentNullException(nameof(expense));
            }

            if (definition == null)
            {
                throw new System.ArgumentNullException(nameof(definition));
            }

            // Both lookups use the libraries of travel.Proposal, so ids are resolved only against
            // that proposal's entries.
            var expenseLibrary = await this.provider.GetService
                <Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var expenseData = expenseLibrary.GetExpenseDefinitionBy(expense) ??
                              throw new Model.TravelExpenseDefinitionNotFoundException(expense);

            var resourceFieldLibrary = await this.provider.GetService
                <Model.IResourceFieldLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var resourceField = resourceFieldLibrary.GetResourceFieldBy(definition) ??
                              throw new Model.ResourceFieldNotFoundException(definition);

            // The found entries' ids are passed here, not the caller's arguments.
            travel.RemoveResourceField(expenseData.Id, resourceField.Id);
        }
    }
}
