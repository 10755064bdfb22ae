/*
 * Clears the resource assigned to one expense of a travel item. Remove checks its arguments and
 * confirms through the proposal's travel expense library that the expense exists. It then assigns
 * ResourceInfo.Empty to that expense. A missing expense throws
 * TravelExpenseDefinitionNotFoundException and leaves the travel item unchanged.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveTravelExpenseResourceService : IRemoveTravelExpenseResourceService
    {
        private readonly IServiceProvider provider;

        public RemoveTravelExpenseResourceService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        /// <summary>
        /// Returns a Task, and the travel item changes only after the awaited library lookup
        /// succeeds, so callers must await it before reading the travel.
        /// </summary>
        public async System.Threading.Tasks.Task Remove(Model.Travel travel, EntityId expense)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            if (expense == null)
            {
                throw new System.ArgumentNullException(nameof(expense));
            }

            var expenseLibrary = await this.provider.GetService
                <Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var expenseData = expenseLibrary.GetExpenseDefinitionBy(expense) ??
                              throw new Model.TravelExpenseDefinitionNotFoundException(expense);

            // Removal is done by assigning the empty resource value rather than through a separate
            // remove call.
            travel.AssignResource(expenseData.Id, Model.ResourceInfo.Empty);
        }
    }
}
