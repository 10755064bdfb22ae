/*
 * Sets the value of a local resource field on one expense of a travel item. UpdateAsync checks all
 * four ids and confirms the expense exists in the proposal's travel expense library. It then finds
 * the local field by its definition id in the local resource custom field repository, and the
 * chosen value inside that field. The travel item is changed only after all three lookups succeed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelExpenseLocalFieldService : IUpdateTravelExpenseLocalFieldService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelExpenseLocalFieldService(IServiceProvider provider)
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

            var expenseLibrary = await this.provider.GetService<Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            // Only existence is checked here: the found definition is not kept, and the caller's
            // expense id is what reaches AssignLocalField below.
            if (expenseLibrary.GetExpenseDefinitionBy(expense) == null)
            {
                throw new Model.TravelExpenseDefinitionNotFoundException(expense);
            }

            // Unlike the library lookups, a missing field or value throws
            // InvalidOperationException, so the two failures differ only by their message.
            var localResourceField = await this.provider.GetService<Model.ILocalResourceCustomFieldRepository>()
                                         .FindByAsync(definition)
                                     ?? throw new System.InvalidOperationException("Local field not found.");

            // The value id is resolved through the found field's FindValue, not by a separate
            // repository lookup.
            var localResourceFieldValue = localResourceField.FindValue(value)
                                          ?? throw new System.InvalidOperationException(
                                              "Local field value not found.");

            travel.AssignLocalField(expense,
                Model.LocalResourceFieldInfo.Create(localResourceField.Id, localResourceFieldValue.Id));
        }
    }
}
