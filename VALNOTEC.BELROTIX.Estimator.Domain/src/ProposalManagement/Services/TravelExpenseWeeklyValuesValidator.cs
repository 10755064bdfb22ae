/*
 * Runs the same chain of checks as the monthly validator but against the weekly rental car flags.
 * In order, it requires the rate table to exist, both weekly quantity and weekly rate to be
 * enabled, the proposal's expense library to exist, the expense definition to be found there, and
 * its type to be RentalCar. Validate throws at the first failed check and otherwise completes
 * without a result.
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
    public sealed class TravelExpenseWeeklyValuesValidator
    {
        private readonly ITravelRateTableRepository travelRateTableRepository;
        private readonly ITravelExpenseLibraryRepository expenseLibraryRepository;

        public TravelExpenseWeeklyValuesValidator(
            ITravelRateTableRepository travelRateTableRepository, 
            ITravelExpenseLibraryRepository expenseLibraryRepository)
        {
            this.travelRateTableRepository = travelRateTableRepository ?? throw new ArgumentNullException(nameof(travelRateTableRepository));
            this.expenseLibraryRepository = expenseLibraryRepository ?? throw new ArgumentNullException(nameof(expenseLibraryRepository));
        }

        /// <summary>
        /// Flags are tested before the library lookup, so disabled weekly values are reported ahead
        /// of an unknown expense.
        /// </summary>
        public async Task Validate(EntityId proposalId, EntityId expense) 
        {
            var travelRateTable = await travelRateTableRepository.FindByProposalAsync(proposalId);

            if (travelRateTable == null)
            {
                throw new TravelRateTableNotFoundException(proposalId);
            }

            // Both weekly flags must be on; either one being off fails the whole check.
            if (!travelRateTable.EnableWeeklyRentalCarQuantity || !travelRateTable.EnableWeeklyRentalCarRate)
            {
                throw new WeeklyRentalCarValuesNotEnabled();
            }

            var expenseLibrary = await expenseLibraryRepository.FindByProposalAsync(proposalId);

            if (expenseLibrary == null)
            {
                throw new TravelExpenseLibraryDataNotFoundException(proposalId);
            }

            var expenseDefinition = expenseLibrary.GetExpenseDefinitionBy(expense);

            if (expenseDefinition == null)
            {
                throw new TravelExpenseDefinitionNotFoundException(expense);
            }

            // Only rental car definitions may carry weekly values.
            if (expenseDefinition.Type != TravelExpenseType.RentalCar)
            {
                throw new OnlyRentalCarCanHaveWeeklyValuesException();
            }
        }
    }

    /// <summary>
    /// Raised when either weekly flag is off; the message names both flags.
    /// </summary>
    public sealed class WeeklyRentalCarValuesNotEnabled: EstimatorException
    {
        public WeeklyRentalCarValuesNotEnabled() : base("EnableWeeklyRentalCarQuantity and EnableWeeklyRentalCarRate need to be enabled in order to add weekly values.") {}
    }
}
