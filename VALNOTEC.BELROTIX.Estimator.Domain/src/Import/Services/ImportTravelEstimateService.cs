/*
 * Builds a TravelEstimate entity from a spread travel estimate in import data. It rejects an
 * estimate that overruns its task and resolves any curve against the target's curve library. It
 * then builds spread info from the offset, duration, method and amount, and turns each resolvable
 * cost detail into an expense, with day-based quantities and rates rescaled to weeks and months.
 * Services come from the provider on each call. A duplicate entity throws, an overrun returns a
 * failed result, and otherwise a success result wraps the entity.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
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
    /// <summary>
    /// Imports a spread (non-discrete) travel estimate whose placement is given by offset,
    /// duration, method and optional curve.
    /// </summary>
    public sealed class ImportTravelEstimateService : IImportTravelEstimateService
    {
        /// <summary>
        /// ImportAsync resolves the verification service from this provider on every call instead
        /// of holding it in a field.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportTravelEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException();
        }

        #region IImportTravelEstimateService Members

        /// <summary>
        /// daysPerWeek and daysPerMonth only rescale Quantity2/Rate2 and Quantity3/Rate3; Quantity,
        /// Rate and Fee pass through unchanged.
        /// </summary>
        public async Task<ImportTravelEstimateResult> ImportAsync(
            TravelEstimateInfo estimate,
            ImportTargetInfo targetInfo,
            double daysPerWeek,
            double daysPerMonth)
        {
            if (estimate == null) throw new ArgumentNullException(nameof(estimate));
            if (targetInfo == null) throw new ArgumentNullException(nameof(targetInfo));

            // Discrete estimates go through the discrete import service; passing one here is a
            // caller error.
            if (estimate.IsDiscrete) throw new InvalidOperationException();

            // Offset 3 with duration 4 ends at period 7, so a task of duration 6 rejects it.
            if (estimate.Offset + estimate.Duration > estimate.Task.Duration)
            {
                // An overrun gives a failed result that carries the estimate and message, while a
                // duplicate further down throws instead.
                return ImportTravelEstimateResult.Factory.Fail(estimate, "Estimate outside of task");
            }

            if (estimate.HasCurve)
            {
                // An unparsable curve type leaves curveType at its default value, with no error.
                Enum.TryParse(estimate.Curve.Type, out CurveType curveType);
                var curveKey = new CurveKey(estimate.Curve.Name, curveType);
                // Resolving the curve once and marking it processed lets an estimate object shared
                // across imports skip a second library lookup.
                if (!estimate.Curve.IsProcessed)
                {
                    // The resolved id and the library's conflicted flag are stored on the
                    // estimate's curve so that CurveInfo.Create below can carry the conflict onto
                    // the spread.
                    var curveInfo = targetInfo.CurveLibrary.GetCurveInfoBy(curveKey);
                    estimate.Curve.Update(curveInfo.Id.Value);
                    estimate.Curve.MarkAsProcessed(curveInfo.Conflicted);
                }
            }

            var verifyTravelEstimateService = provider.GetService<IVerifyTravelEstimateService>();

            // Id and conflict state are read from the estimate's curve, whether they were set just
            // now or by an earlier import of the same object.
            var curve = estimate.HasCurve
                    ? CurveInfo.Create(estimate.Curve.Id, estimate.Curve.IsConflicted)
                    : CurveInfo.Empty;

            var spreadInfo = GetSpreadInfo(estimate, curve);

            var expenses = new List<TravelEstimateExpense>();
            // Computed once before the loop because the rate table is the same for every cost
            // detail.
            bool travelHasTimescale = targetInfo.TravelRateTable.Timescale != TimeUnit.None;
            // Same rate and unit rules as the discrete import, but expenses resolve against the
            // target's own expense library.
            foreach (var costDetail in estimate.CostDetailInfo.CostDetails)
            {
                // Unresolved names skip only that expense; the estimate is still imported with the
                // remaining ones.
                var expenseId = targetInfo.TravelExpenseLibrary.ResolveIdBy(costDetail.ExpenseName);
                if (expenseId == null)
                {
                    //There's no match from the existing list of travel expenses for import.
                    continue;
                }

                // With a weekly timescale, a Rate of 100 that is not marked as overridden becomes
                // null, but an overridden Rate of 100 is kept.
                var rate = travelHasTimescale && !costDetail.RateOverriden
                    ? (double?)null
                    : costDetail.Rate;
                var rate2 = travelHasTimescale && !costDetail.Rate2Overriden
                    ? (double?)null
                    : costDetail.Rate2;
                var rate3 = travelHasTimescale && !costDetail.Rate3Overriden
                    ? (double?)null
                    : costDetail.Rate3;

                // A Quantity2 of 10 days with 5 days per week becomes 2 weeks, and a Rate2 of 20
                // per day becomes 100 per week, so the cost stays 200.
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

            // No spread values are passed, because placement comes entirely from spreadInfo,
            // unlike the discrete import, which passes its offset-keyed values.
            var estimateEntity = TravelEstimate.Factory.Import(
                new EntityId(estimate.Id),
                new EntityId(estimate.PBS.Id),
                new EntityId(estimate.Task.Id),
                new EntityId(estimate.Travel.Id),
                estimate.CostDetailInfo.People,
                estimate.CostDetailInfo.Days,
                spreadInfo,
                new SpreadValue[] {},
                expenses);
            estimateEntity.UpdateFee(estimate.Fee);

            // The check runs on the finished entity, so the fee and expenses set above are already
            // in place.
            var isDuplicatedResult = await verifyTravelEstimateService.IsDuplicatedAsync(estimateEntity);

            if (isDuplicatedResult.IsDuplicated)
            {
                // Callers must catch this exception separately from the failed results returned
                // for overruns.
                throw new TravelEstimateDuplicatedException(estimateEntity, isDuplicatedResult);
            }

            return ImportTravelEstimateResult.Factory.Success(estimateEntity);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rates are multiplied and quantities divided by the same factor, so their product is
        /// kept, and a null input stays null.
        /// </summary>
        private static double? ConvertCEDailyToFLEXWeekly(double? value, double daysPerWeek)
        {
            if (value == null) return null;
            return value * daysPerWeek;
        }

        private static double? ConvertCEDaysToFLEXWeeks(double? value, double daysPerWeek)
        {
            if (value == null) return null;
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

        /// <summary>
        /// Offset and length come from the estimate, and the constraint is the whole task. With
        /// offset 1, duration 4 and a task of 6, the spread covers periods 1 to 5 within 6.
        /// </summary>
        private static SpreadInfo GetSpreadInfo(TravelEstimateInfo estimate, CurveInfo curve)
        {
            // An unparsable method leaves spreadMethod at its default value without failing the
            // import.
            Enum.TryParse(estimate.Method, out SpreadMethod spreadMethod);
            // The estimate's amount goes straight into the spread, where the discrete import
            // passes zero.
            return SpreadInfo.Factory.Create(
                            curve,
                            spreadMethod,
                            estimate.Amount,
                            new Duration(new DurationValue(estimate.Duration), new DurationOffset(estimate.Offset),
                                new DurationConstraint(estimate.Task.Duration)));
        }

        #endregion
    }
}
