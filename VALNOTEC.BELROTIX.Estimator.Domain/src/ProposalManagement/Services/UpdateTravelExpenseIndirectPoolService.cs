/*
 * Assigns an indirect pool to one expense of a travel item. UpdateAsync checks its arguments and
 * resolves the expense in the proposal's travel expense library and the pool in the proposal's
 * indirect pool library. It then builds an IndirectPoolInfo from the found pool's id and assigns
 * it. The expense lookup comes first, so an unknown expense throws before the pool library is
 * loaded.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelExpenseIndirectPoolService : IUpdateTravelExpenseIndirectPoolService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelExpenseIndirectPoolService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public async System.Threading.Tasks.Task UpdateAsync(Model.Travel travel, EntityId expense, EntityId indirectPool)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            if (expense == null)
            {
                throw new System.ArgumentNullException(nameof(expense));
            }

            if (indirectPool == null)
            {
                throw new System.ArgumentNullException(nameof(indirectPool));
            }

            var expenseLibrary = await this.provider.GetService
                <Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var expenseData = expenseLibrary.GetExpenseDefinitionBy(expense) ??
                              throw new Model.TravelExpenseDefinitionNotFoundException(expense);

            var library = await this.provider.GetService
                <Model.IIndirectPoolLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            // A pool id absent from the proposal's library throws IndirectPoolNotFoundException
            // here, after the expense has already been resolved.
            var indirectEmployee = library.GetElementBy(indirectPool) ??
                      throw new Model.IndirectPoolNotFoundException(indirectPool);

            // The info is built from the found entry's Id.Value with the second argument set to
            // false, so only an id present in the proposal's library can be stored.
            travel.AssignIndirectPool(expenseData.Id,
                Model.IndirectPoolInfo.Create(indirectEmployee.Id.Value, false));
        }
    }
}
