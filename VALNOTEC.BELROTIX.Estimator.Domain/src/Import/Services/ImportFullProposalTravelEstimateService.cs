/*
 * Builds a travel estimate model from imported non-discrete estimate data, whose spending is
 * described by a spread method, amount, offset, duration and optional curve instead of explicit
 * values. Import validates the input and resolves the curve key against the imported curve
 * library, caching the result on the estimate's curve. It converts each cost detail into an
 * expense through the imported travel expense library. Everything then goes to the TravelEstimate
 * factory with an empty value list, with weekly and monthly figures rescaled from per-day input.
 */
#nullable enable
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using CurveInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.CurveInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalTravelEstimateService : IImportFullProposalTravelEstimateService
    {
        private readonly IServiceProvider provider;

        public ImportFullProposalTravelEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// importedData supplies both the curve library and the travel expense library. A range
        /// failure returns Fail, whereas a discrete estimate or an unknown expense name throws.
        /// </summary>
        public ImportFullProposalTravelEstimateResult Import(ImportFullProposalTravelEstimateInfo estimate, EntityId proposal, double daysPerWeek, double daysPerMonth, ImportedProposalDataResult importedData)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Discrete estimates carry explicit values that this path never reads, so they are
            // refused outright.
            if (estimate.IsDiscrete)
            {
                throw new InvalidOperationException();
            }

            // The spread window must end within the task. Offset 3 plus duration 8 gives 11, which
            // exceeds a task of 10 and fails; offset 2 would give 10 and pass.
            if (estimate.Offset + estimate.Duration > estimate.Task.Duration)
            {
                return ImportFullProposalTravelEstimateResult.Factory.Fail(estimate, "Estimate outside of task");
            }

            CurveKey? curveKey = null;
            if (estimate.HasCurve)
            {
                // The TryParse result is ignored, so an unrecognised type string leaves curveType
                // at the enum's default value and the key is still built.
                Enum.TryParse(estimate.Curve.Type, out CurveType curveType);
                curveKey = new CurveKey(estimate.Curve.Name, curveType);

                // Lookup results are written back into estimate.Curve and the curve is marked
                // processed. A later import of the same info then reuses the stored id and
                // conflict flag without another library lookup.
                if (estimate.Curve.IsProcessed == false)
                {
                    CurveInfo curveInfo = importedData.SourceData.CurveLibrary.GetCurveInfoBy(curveKey);
                    estimate.Curve.Update(curveInfo.Id.Value);
                    estimate.Curve.MarkAsProcessed(curveInfo.Conflicted);
                }
            }

            // Read from estimate.Curve after the step above so a freshly resolved id and conflict
            // flag are used; without a curve the spread gets CurveInfo.Empty.
            CurveInfo curve = estimate.HasCurve ? CurveInfo.Create(estimate.Curve.Id, estimate.Curve.IsConflicted) : CurveInfo.Empty;

            SpreadInfo spreadInfo = GetSpreadInfo(estimate, curve);

            var expenses = new List<TravelEstimateExpense>();

            foreach (var costDetail in estimate.CostDetailInfo.CostDetails)
            {
                // An unresolved name throws and aborts the whole import rather than producing a
                // Fail result.
                EntityId? expenseId = importedData.SourceData.TravelExpenseLibrary.ResolveIdBy(costDetail.ExpenseName);
                if (expenseId is null)
                {
                    throw new TravelExpenseNotFoundException(costDetail.ExpenseName);
                }

                // Day-based columns are rescaled: with 20 days per month, 40 days at 10 per day
                // becomes 2 months at 200, so the total stays 400. Null inputs stay null.
                var expense = TravelEstimateExpense.Factory.Create(
                    expenseId,
                    costDetail.Quantity,
                    costDetail.Rate,
                    ConvertCEDaysToFLEXWeeks(costDetail.Quantity2, daysPerWeek),
                    ConvertCEDailyToFLEXWeekly(costDetail.Rate2, daysPerWeek),
                    ConvertCEDaysToFLEXMonths(costDetail.Quantity3, daysPerMonth),
                    ConvertCEDailyToFLEXMonthly(costDetail.Rate3, daysPerMonth)
                    );
                expense.UpdateFee(costDetail.Fee);

                expenses.Add(expense);
            }

            // The value list is empty because the spread is defined by method, amount and
            // duration. Fees are applied after construction, since the factory call passes none.
            var estimateModel = TravelEstimate.Factory.Import
                (
                    new EntityId(estimate.Id),
                    new EntityId(estimate.PBS.Id),
                    new EntityId(estimate.Task.Id),
                    new EntityId(estimate.Travel.Id),
                    estimate.CostDetailInfo.People,
                    estimate.CostDetailInfo.Days,
                    spreadInfo,
                    new SpreadValue[0],
                    expenses
                );

            estimateModel.UpdateFee(estimate.Fee);

            return ImportFullProposalTravelEstimateResult.Factory.Success(estimateModel);
        }

        /// <summary>
        /// Rates are multiplied and quantities divided by the same days-per-period figure, so their
        /// product is preserved. A zero divisor yields Infinity or NaN rather than an exception.
        /// </summary>
        private static double? ConvertCEDailyToFLEXWeekly(double? value, double daysPerWeek) => value * daysPerWeek;
        private static double? ConvertCEDaysToFLEXWeeks(double? value, double daysPerWeek) => value / daysPerWeek;
        private static double? ConvertCEDailyToFLEXMonthly(double? value, double daysPerMonth) => value * daysPerMonth;
        private static double? ConvertCEDaysToFLEXMonths(double? value, double daysPerMonth) => value / daysPerMonth;

        private static SpreadInfo GetSpreadInfo(ImportFullProposalTravelEstimateInfo estimate, CurveInfo curve)
        {
            // An unparseable method string is silently ignored and yields the enum's default
            // SpreadMethod.
            Enum.TryParse(estimate.Method, out SpreadMethod method);

            // The duration uses the estimate's own length and offset, bounded by the task duration
            // as its constraint.
            return SpreadInfo.Factory.Create(
                curve,
                method,
                estimate.Amount,
                new Duration(new DurationValue(estimate.Duration), new DurationOffset(estimate.Offset), new DurationConstraint(estimate.Task.Duration))
                );
        }
    }
}
