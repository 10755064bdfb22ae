/*
 * Checks, before monthly values are added to a travel expense of a proposal, that the proposal's
 * travel rate table exists and enables both monthly rental car quantity and monthly rental car
 * rate. It also checks that the expense is a rental car definition in the proposal's expense
 * library. Validate returns normally when every check passes and otherwise throws for the first
 * check that fails. The two exception types raised for the flag rule and the type rule are
 * declared next to the validator.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class TravelExpenseMonthlyValuesValidator
    {
        private readonly ITravelRateTableRepository travelRateTableRepository;
        private readonly ITravelExpenseLibraryRepository expenseLibraryRepository;

        public TravelExpenseMonthlyValuesValidator(
            ITravelRateTableRepository travelRateTableRepository,
            ITravelExpenseLibraryRepository expenseLibraryRepository)
        {
            this.travelRateTableRepository = travelRateTableRepository ?? throw new ArgumentNullException(nameof(travelRateTableRepository));
            this.expenseLibraryRepository = expenseLibraryRepository ?? throw new ArgumentNullException(nameof(expenseLibraryRepository));
        }

        /// <summary>
        /// The rate table and its flags are checked before the expense library is loaded, so with
        /// the flags off MonthlyRentalCarValuesNotEnabled is thrown even for an expense id that
        /// does not exist.
        /// </summary>
        public async Task Validate(EntityId proposalId, EntityId expense) 
        {
            var travelRateTable = await travelRateTableRepository.FindByProposalAsync(proposalId);

            if (travelRateTable == null)
            {
                throw new TravelRateTableNotFoundException(proposalId);
            }

            // Both flags must be on; enabling only the quantity or only the rate still fails.
            if (!travelRateTable.EnableMonthlyRentalCarQuantity || !travelRateTable.EnableMonthlyRentalCarRate)
            {
                throw new MonthlyRentalCarValuesNotEnabled();
            }

            var expenseLibrary = await expenseLibraryRepository.FindByProposalAsync(proposalId);

            if (expenseLibrary == null)
            {
                throw new TravelExpenseLibraryDataNotFoundException(proposalId);
            }

            // The expense id is looked up only within this proposal's library, so an id from
            // another proposal ends in TravelExpenseDefinitionNotFoundException.
            var expenseDefinition = expenseLibrary.GetExpenseDefinitionBy(expense);

            if (expenseDefinition == null)
            {
                throw new TravelExpenseDefinitionNotFoundException(expense);
            }

            // Any definition type other than RentalCar is rejected, even when the flags are
            // enabled.
            if (expenseDefinition.Type != TravelExpenseType.RentalCar)
            {
                throw new OnlyRentalCarCanHaveMonthlyValuesException();
            }
        }
    }

    /// <summary>
    /// Raised when either monthly flag is off; the message names both flags.
    /// </summary>
    public sealed class MonthlyRentalCarValuesNotEnabled: EstimatorException
    {
        public MonthlyRentalCarValuesNotEnabled() : base("EnableMonthlyRentalCarQuantity and EnableMonthlyRentalCarRate need to be enabled in order to add monthly values.") {}
    }

    public sealed class OnlyRentalCarCanHaveMonthlyValuesException : EstimatorException
    {
        public OnlyRentalCarCanHaveMonthlyValuesException() : base("Only Rental Car can have monthly values.") { }
    }
}
