/*
 * Assigns a rate band to one expense of a travel item. UpdateAsync checks its arguments and
 * resolves the expense and the rate band against the travel expense and rate band libraries of
 * travel.Proposal. It then assigns a RateBandInfo built from the found band. An unknown expense
 * throws before the rate band library is loaded, and an unknown band throws
 * RateBandNotFoundException.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelExpenseRateBandService : IUpdateTravelExpenseRateBandService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelExpenseRateBandService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public async System.Threading.Tasks.Task UpdateAsync(Model.Travel travel, EntityId expense, EntityId rateBand)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            if (expense == null)
            {
                throw new System.ArgumentNullException(nameof(expense));
            }

            if (rateBand == null)
            {
                throw new System.ArgumentNullException(nameof(rateBand));
            }

            var expenseLibrary = await this.provider.GetService
                <Model.ITravelExpenseLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var expenseData = expenseLibrary.GetExpenseDefinitionBy(expense) ??
                              throw new Model.TravelExpenseDefinitionNotFoundException(expense);

            var rateBandLibrary = await this.provider.GetService
                <Model.IRateBandLibraryRepository>()
                .FindByProposalAsync(travel.Proposal);

            var unique = rateBandLibrary.GetRateBandBy(rateBand) ??
                              throw new Model.RateBandNotFoundException(rateBand);

            // Both the id and the input type are taken from the library entry rather than from the
            // caller, and the last argument is false.
            travel.AssignRateBand(expenseData.Id,
                Model.RateBandInfo.Create(unique.Id.Value, unique.InputType.Value, false));
        }
    }
}
