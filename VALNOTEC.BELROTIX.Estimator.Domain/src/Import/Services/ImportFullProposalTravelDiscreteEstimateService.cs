/*
 * Builds a travel estimate model from imported discrete estimate data, where spending is given as
 * explicit key-to-amount values whose keys are measured against the task duration. Import checks
 * the input and rejects values that fall after the task's end. It turns each cost detail into an
 * expense resolved through the travel expense library, then hands the expenses, a flat spread
 * setup and the explicit values to the TravelEstimate factory. Weekly and monthly quantities and
 * rates are rescaled from per-day figures along the way.
 */
#nullable enable
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using CurveInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.CurveInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalTravelDiscreteEstimateService : IImportFullProposalTravelDiscreteEstimateService
    {
        private readonly IServiceProvider provider;

        public ImportFullProposalTravelDiscreteEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// A failed range check comes back as a Fail result, but an unknown expense name throws, so
        /// callers must handle both outcomes.
        /// </summary>
        public ImportFullProposalTravelEstimateResult Import(ImportFullProposalTravelDiscreteEstimateInfo estimate, EntityId proposal, double daysPerWeek, double daysPerMonth, TravelExpenseLibrary library)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // The largest value key must not exceed the task duration: for a task of 10, a key of
            // 11 fails while 10 passes. An empty Values collection makes Max throw
            // InvalidOperationException.
            if (estimate.Values.Max(kv => kv.Key) > estimate.Task.Duration)
            {
                return ImportFullProposalTravelEstimateResult.Factory.Fail(estimate, "Estimate outside of task");
            }

            SpreadInfo spreadInfo = GetSpreadInfo(estimate);

            var expenses = new List<TravelEstimateExpense>();

            foreach (var costDetail in estimate.CostDetailInfo.CostDetails)
            {
                // A name the library cannot resolve aborts the whole import with an exception
                // rather than a Fail result, and any expenses already built are discarded.
                EntityId? expenseId = library.ResolveIdBy(costDetail.ExpenseName);
                if (expenseId is null)
                {
                    throw new TravelExpenseNotFoundException(costDetail.ExpenseName);
                }

                // Quantity2/Rate2 and Quantity3/Rate3 arrive as days and daily rates and are
                // rescaled to weeks and months. With 5 days per week, 10 days at 100 becomes 2
                // weeks at 500, keeping the total at 1000. Null inputs stay null.
                var expense = TravelEstimateExpense.Factory.Create(
                    expenseId,
                    costDetail.Quantity,
                    costDetail.Rate,
                    ConvertCEDaysToFLEXWeeks(costDetail.Quantity2, daysPerWeek),
                    ConvertCEDailyToFLEXWeekly(costDetail.Rate2, daysPerWeek),
                    ConvertCEDaysToFLEXMonths(costDetail.Quantity3, daysPerMonth),
                    ConvertCEDailyToFLEXMonthly(costDetail.Rate3, daysPerMonth)
                    );
                // The factory call passes no fee, so each expense's fee is set right after
                // creation.
                expense.UpdateFee(costDetail.Fee);

                expenses.Add(expense);
            }

            var estimateModel = TravelEstimate.Factory.Import
                (
                    new EntityId(estimate.Id),
                    new EntityId(estimate.PBS.Id),
                    new EntityId(estimate.Task.Id),
                    new EntityId(estimate.Travel.Id),
                    estimate.CostDetailInfo.People,
                    estimate.CostDetailInfo.Days,
                    spreadInfo,
                    GetValues(estimate),
                    expenses
                );

            // The estimate-level fee is likewise applied only after the model is built.
            estimateModel.UpdateFee(estimate.Fee);

            return ImportFullProposalTravelEstimateResult.Factory.Success(estimateModel);
        }

        /// <summary>
        /// Multiplying a daily rate by days per period gives the per-period rate, and the matching
        /// quantity conversions divide, so quantity times rate is unchanged. A zero divisor yields
        /// Infinity or NaN rather than an exception.
        /// </summary>
        private static double? ConvertCEDailyToFLEXWeekly(double? value, double daysPerWeek) => value * daysPerWeek;
        private static double? ConvertCEDaysToFLEXWeeks(double? value, double daysPerWeek) => value / daysPerWeek;
        private static double? ConvertCEDailyToFLEXMonthly(double? value, double daysPerMonth) => value * daysPerMonth;
        private static double? ConvertCEDaysToFLEXMonths(double? value, double daysPerMonth) => value / daysPerMonth;

        /// <summary>
        /// Discrete estimates carry no curve or method, so the spread is fixed to an empty curve,
        /// SpreadMethod.None and amount 0, over the task's full duration from offset 0.
        /// </summary>
        private static SpreadInfo GetSpreadInfo(ImportFullProposalTravelDiscreteEstimateInfo estimate)
        {
            return SpreadInfo.Factory.Create(
                CurveInfo.Empty,
                VALNOTEC.BELROTIX.Estimator.Data.Proposal.SpreadMethod.None,
                0.0,
                new Duration(new DurationValue(estimate.Task.Duration), new DurationOffset(0), new DurationConstraint(estimate.Task.Duration))
                );
        }

        /// <summary>
        /// Deferred iterator: each key/value pair becomes a SpreadValue only when the sequence is
        /// enumerated, not when GetValues is called.
        /// </summary>
        private static IEnumerable<SpreadValue> GetValues(ImportFullProposalTravelDiscreteEstimateInfo estimate)
        {
            foreach (var v in estimate.Values)
            {
                yield return new SpreadValue(v.Key, v.Value);
            }
        }
    }
}
