/*
 * Builds a travel estimate entity from an imported discrete travel estimate and reports the
 * outcome as a success or failure result. It first rejects estimates whose largest value offset
 * lies past the task duration. It then maps each cost detail to an expense from the proposal's
 * travel expense library, dropping details whose name has no match, and converts day-based
 * quantities and daily rates to week and month units. The assembled estimate is checked for
 * duplicates, and a duplicate throws instead of returning a failure.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using CurveInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.CurveInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportTravelDiscreteEstimateService : IImportTravelDiscreteEstimateService
    {
        private readonly IServiceProvider provider;

        public ImportTravelDiscreteEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException();
        }

        #region IImportTravelDiscreteEstimateService Members

        public async Task<ImportTravelEstimateResult> ImportAsync(
            TravelDiscreteEstimateInfo estimate,
            ImportTargetInfo targetInfo,
            double daysPerWeek,
            double daysPerMonth)
        {
            if (estimate == null) throw new ArgumentNullException(nameof(estimate));
            if (targetInfo == null) throw new ArgumentNullException(nameof(targetInfo));

            // Example: with a task duration of 10 and value offsets 0, 4 and 12, the maximum is
            // 12, so a failure result is returned before any repository is touched.
            var maxOffset = estimate.Values.Max(kv => kv.Key);
            if (maxOffset > estimate.Task.Duration)
            {
                return ImportTravelEstimateResult.Factory.Fail(estimate, "Estimate outside of task");
            }

            var expenseLibrary =
                await provider.GetService<ITravelExpenseLibraryRepository>().FindByProposalAsync(targetInfo.Proposal.Id);

            var verifyTravelEstimateService = provider.GetService<IVerifyTravelEstimateService>();

            var spreadInfo = GetSpreadInfo(estimate);

            var expenses = new List<TravelEstimateExpense>();
            bool travelHasTimescale = targetInfo.TravelRateTable.Timescale != TimeUnit.None;
            foreach (var costDetail in estimate.CostDetailInfo.CostDetails)
            {
                var expenseId = expenseLibrary.ResolveIdBy(costDetail.ExpenseName);
                if (expenseId == null)
                {
                    //There's no match from the existing list of travel expenses for import.
                    continue;
                }

                // When the target travel rate table uses a timescale, an imported rate is kept
                // only where the cost detail marks it as overridden; otherwise the rate is passed
                // as null.
                var rate = travelHasTimescale && !costDetail.RateOverriden
                    ? (double?)null
                    : costDetail.Rate;
                var rate2 = travelHasTimescale && !costDetail.Rate2Overriden
                    ? (double?)null
                    : costDetail.Rate2;
                var rate3 = travelHasTimescale && !costDetail.Rate3Overriden
                    ? (double?)null
                    : costDetail.Rate3;

                // Quantity2 and Quantity3 are day counts divided into weeks and months, while
                // Rate2 and Rate3 are daily rates multiplied up, so quantity times rate is kept:
                // 10 days at 100 with 5 days per week becomes 2 weeks at 500, still 1000.
                var expense = TravelEstimateExpense.Factory.Create(
                    expenseId,
                    costDetail.Quantity,
                    rate,
                    ConvertCEDaysToFLEXWeeks(costDetail.Quantity2, daysPerWeek),
                    ConvertCEDailyToFLEXWeekly(rate2, daysPerWeek),
                    ConvertCEDaysToFLEXMonths(costDetail.Quantity3, daysPerMonth),
                    ConvertCEDailyToFLEXMonthly(rate3, daysPerMonth));
                expense.UpdateFee(costDetail.Fee);

                expenses.Add(expense);
            }

            var estimateEntity = TravelEstimate.Factory.Import(
                new EntityId(estimate.Id),
                new EntityId(estimate.PBS.Id),
                new EntityId(estimate.Task.Id),
                new EntityId(estimate.Travel.Id),
                estimate.CostDetailInfo.People,
                estimate.CostDetailInfo.Days,
                spreadInfo,
                GetValues(estimate),
                expenses);
            estimateEntity.UpdateFee(estimate.Fee);

            // A duplicate throws TravelEstimateDuplicatedException rather than producing a Fail
            // result, so callers must handle both outcomes.
            var isDuplicatedResult = await verifyTravelEstimateService.IsDuplicatedAsync(estimateEntity);

            if (isDuplicatedResult.IsDuplicated)
            {
                throw new TravelEstimateDuplicatedException(estimateEntity, isDuplicatedResult);
            }

            return ImportTravelEstimateResult.Factory.Success(estimateEntity);
        }

        #endregion

        #region Private Methods

        private static double? ConvertCEDailyToFLEXWeekly(double? value, double daysPerWeek)
        {
            if(value == null) return null;
            return value * daysPerWeek;
        }

        private static double? ConvertCEDaysToFLEXWeeks(double? value, double daysPerWeek)
        {
            if (value == null) return null;
            // A zero daysPerWeek is not rejected here; double division then gives infinity, or NaN
            // for a zero quantity.
            return value / daysPerWeek;
        }

        private static double? ConvertCEDailyToFLEXMonthly(double? value, double daysPerMonth)
        {
            if (value == null) return null;
            return value * daysPerMonth;
        }

        private static double? ConvertCEDaysToFLEXMonths(double? value, double daysPerMonth)
        {
            if (value == null) return null;
            return value / daysPerMonth;
        }

        private static SpreadInfo GetSpreadInfo(TravelDiscreteEstimateInfo estimate)
        {
            // The spread has no curve and no spread method and covers the whole task, starting at
            // offset 0 with both value and constraint equal to the task duration.
            return SpreadInfo.Factory.Create(
                            CurveInfo.Empty,
                            SpreadMethod.None,
                            0,
                            new Duration(new DurationValue(estimate.Task.Duration), new DurationOffset(0),
                                new DurationConstraint(estimate.Task.Duration)));
        }

        private static IEnumerable<SpreadValue> GetValues(TravelDiscreteEstimateInfo estimate)
        {
            // Yields lazily in the order of estimate.Values, so the pairs are read only when the
            // returned sequence is enumerated.
            foreach (var value in estimate.Values)
            {
                yield return new SpreadValue(value.Key, value.Value);
            }
        }

        #endregion
    }
}
