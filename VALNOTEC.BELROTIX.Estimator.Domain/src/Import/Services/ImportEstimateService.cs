/*
 * Builds a ResourceEstimate from an imported estimate described by a spread method, amount, offset
 * and duration, with an optional curve. It checks that offset plus duration fits inside the task,
 * returning a failed result otherwise. It resolves the curve against the target curve library the
 * first time that curve is seen and records the result on the imported curve. It then builds the
 * entity without explicit values, applies the fee and throws if IVerifyResourceEstimateService
 * reports a duplicate.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using CurveInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.CurveInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportEstimateService : IImportEstimateService
    {
        // Constructors
        private readonly IServiceProvider provider;

        public ImportEstimateService(IServiceProvider provider)
        {
            // A null provider is rejected here, so ImportAsync can resolve the verification
            // service without checking.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        // Public methods
        public async Task<ImportEstimateResult> ImportAsync(
            EstimateInfo estimate,
            ImportTargetInfo targetInfo
            )
        {
            // Pre-conditions
            if (estimate == null) throw new ArgumentNullException(nameof(estimate));
            if (targetInfo == null) throw new ArgumentNullException(nameof(targetInfo));

            // For example, offset 4 plus duration 8 gives 12, which exceeds a task duration of 10
            // and fails, while offset 2 plus duration 8 gives 10 and passes.
            if (estimate.Offset + estimate.Duration > estimate.Task.Duration)
            {
                return ImportEstimateResult.Factory.Fail(
                    estimate,
                    "Estimate outside of task"
                    );
            }

            // Get curve info from imported curve or from curve library
            CurveKey curveKey = null;
            if (estimate.HasCurve)
            {
                // The parse result is discarded, so curve type text that does not parse leaves
                // curveType at the enum's default value.
                _ = Enum.TryParse(estimate.Curve.Type, out CurveType curveType);

                curveKey = new CurveKey((StandardName)estimate.Curve.Name, curveType);
                // The imported curve object is changed below, so a later import that sees the same
                // object skips the library lookup.
                if (!estimate.Curve.IsProcessed)
                {
                    var curveInfo = targetInfo.CurveLibrary.GetCurveInfoBy(curveKey);
                    // This replaces the curve's Id with the library's id, which is the id that the
                    // CurveInfo built below uses.
                    estimate.Curve.Update(curveInfo.Id.Value);
                    // The library's conflict flag is passed along with marking the curve as
                    // processed.
                    estimate.Curve.MarkAsProcessed(curveInfo.Conflicted);
                }
            }

            // Create estimate entity
            var verificationService = this.provider.GetService<IVerifyResourceEstimateService>();
            // Estimates without a curve get CurveInfo.Empty, as discrete imports do.
            var curve = estimate.HasCurve ? CurveInfo.Create(estimate.Curve.Id, estimate.Curve.IsConflicted) : CurveInfo.Empty;
            var spreadInfo = GetSpreadInfo(estimate, curve);
            // No explicit spread values are passed, since the figures here come from the method,
            // amount and duration in spreadInfo.
            var entity = ResourceEstimate.Factory.Import(
                new EntityId(estimate.Id),
                new EntityId(estimate.PBS.Id),
                new EntityId(estimate.Task.Id),
                new EntityId(estimate.Alias.Id),
                estimate.IsEquivalentHeads,
                spreadInfo,
                new SpreadValue[0]
                );
            // The fee is applied before the duplicate check, so the verified entity is the one
            // returned.
            entity.Update(estimate.Fee);

            // Verify conditions
            var verification = await verificationService.IsDuplicatedAsync(entity);
            if (verification.IsDuplicated) throw new ResourceEstimateDuplicatedException(entity, verification);

            // Post-conditions
            return ImportEstimateResult.Factory.Success(entity);
        }

        // Private methods
        private static SpreadInfo GetSpreadInfo(EstimateInfo estimate, CurveInfo curve)
        {
            // Method text that does not parse leaves spreadMethod at the enum's default value,
            // because the parse result is ignored.
            _ = Enum.TryParse(estimate.Method, out SpreadMethod spreadMethod);

            // Create SpreadInfo for the estimate
            return SpreadInfo.Factory.Create(
                curve,
                spreadMethod,
                estimate.Amount,
                new Duration(
                    new DurationValue(estimate.Duration),
                    new DurationOffset(estimate.Offset),
                    new DurationConstraint(estimate.Task.Duration)
                    )
                );
        }
    }
}
