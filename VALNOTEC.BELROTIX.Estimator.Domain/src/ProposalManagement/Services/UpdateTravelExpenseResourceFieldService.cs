/*
 * Sets a resource field value on one expense of a travel item. UpdateAsync checks all four ids,
 * then finds the expense in the proposal's travel expense library and the field definition in its
 * resource field library. It finds the value inside that field and assigns a ResourceFieldInfo
 * made of the found field and value ids. Each failed lookup throws its own not-found exception, in
 * that order, before the travel is changed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelExpenseResourceFieldService : IUpdateTravelExpenseResourceFieldService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelExpenseResourceFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public async System.Threading.Tasks.Task UpdateAsync(Model.Travel travel, EntityId expense, EntityId definition, EntityId value)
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

            if (value == null)
            {
                throw new System.ArgumentNullException(nameof(value));
            }

            var expenseLibrary = await this.provider.GetService
                <Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            // The found definition's Id, not the caller's expense argument, is what reaches
            // AssignResourceField.
            var expenseData = expenseLibrary.GetExpenseDefinitionBy(expense) ??
                     throw new Model.TravelExpenseDefinitionNotFoundException(expense);

            var resourceFieldLibrary = await this.provider.GetService
                <Model.IResourceFieldLibraryRepository>().
                FindByProposalAsync(travel.Proposal);

            var resourceField = resourceFieldLibrary.GetResourceFieldBy(definition) ??
                              throw new Model.ResourceFieldNotFoundException(definition);

            // The value is resolved through the found field's GetValueBy, so the value id is
            // checked against that field; a miss throws ResourceFieldValueNotFoundException.
            var resourceFieldValue = resourceField.GetValueBy(value) ??
                                     throw new Model.ResourceFieldValueNotFoundException(value);

            // Both ids come from library entries, so the assignment is not conflicted.
            travel.AssignResourceField(expenseData.Id, 
                Model.ResourceFieldInfo.Create(resourceField.Id,
            resourceFieldValue.Id,
                conflicted : false));
        }
    }
}
