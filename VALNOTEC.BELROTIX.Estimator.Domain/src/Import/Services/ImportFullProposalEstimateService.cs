/*
 * Builds a ResourceEstimate from a non-discrete estimate, described by a spread method, an amount,
 * an offset and a duration within its task, and by an optional curve. The estimate must fit inside
 * the task, or a Fail result is returned. A curve reference is resolved against the imported curve
 * library once and then marked processed, so later imports reuse its stored id and conflict flag.
 * No explicit period values are passed; the spread is described only by the SpreadInfo.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using CurveInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.CurveInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalEstimateService : IImportFullProposalEstimateService
    {
        private readonly IServiceProvider provider;

        public ImportFullProposalEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public ImportFullProposalEstimateResult Import(ImportFullProposalEstimateInfo estimate, EntityId proposal, ImportedProposalDataResult importedData)
        {
            if (estimate == null) { throw new ArgumentNullException(nameof(estimate)); }
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }
            // Discrete estimates are a caller error here and throw, instead of giving a Fail
            // result.
            if (estimate.IsDiscrete) { throw new InvalidOperationException(); }

            // Offset plus duration may equal the task length: with Task.Duration 12, Offset 2 and
            // Duration 10 pass, while Offset 3 and Duration 10 make 13 and Fail.
            if (estimate.Offset + estimate.Duration > estimate.Task.Duration) { return ImportFullProposalEstimateResult.Factory.Fail(estimate, "Estimate outside of task"); }

            CurveKey curveKey = null;
            if (estimate.HasCurve)
            {
                // The TryParse result is ignored, so an unrecognised type string leaves curveType
                // at the enum's default value.
                Enum.TryParse(estimate.Curve.Type, out CurveType curveType);
                curveKey = new CurveKey((StandardName)estimate.Curve.Name, curveType);
                // The curve key is built even for a processed curve, but the library is only
                // queried when the curve is not yet processed.
                if (!estimate.Curve.IsProcessed) 
                {
                    var curveInfo = importedData.SourceData.CurveLibrary.GetCurveInfoBy(curveKey);
                    estimate.Curve.Update(curveInfo.Id.Value);
                    estimate.Curve.MarkAsProcessed(curveInfo.Conflicted);
                }
            }

            // Without a curve, CurveInfo.Empty is used and estimate.Curve is never read.
            var curve = estimate.HasCurve ? CurveInfo.Create(estimate.Curve.Id, estimate.Curve.IsConflicted) : CurveInfo.Empty;
            var spreadInfo = GetSpreadInfo(estimate, curve);
            var model = ResourceEstimate.Factory.Import(new EntityId(estimate.Id), new EntityId(estimate.PBS.Id), new EntityId(estimate.Task.Id), new EntityId(estimate.Alias.Id),
                estimate.IsEquivalentHeads, spreadInfo, new SpreadValue[] { });
            model.Update(estimate.Fee);

            return ImportFullProposalEstimateResult.Factory.Success(model);
        }

        private static SpreadInfo GetSpreadInfo(ImportFullProposalEstimateInfo estimate, CurveInfo curve)
        {
            // As with the curve type, an unparsable method falls back to the default SpreadMethod
            // value.
            Enum.TryParse<SpreadMethod>(estimate.Method, out var spreadMethod);
            // The task duration goes in as the DurationConstraint, bounding the span set by
            // Duration and Offset, which the check above already kept within the task.
            return SpreadInfo.Factory.Create(curve, spreadMethod, estimate.Amount,
                new Duration(new DurationValue(estimate.Duration), new DurationOffset(estimate.Offset), new DurationConstraint(estimate.Task.Duration)));
        }
    }
}
