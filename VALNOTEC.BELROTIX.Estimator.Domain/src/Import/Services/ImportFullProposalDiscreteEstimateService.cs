/*
 * Builds a ResourceEstimate from a discrete estimate, whose values are given per period as
 * key/value pairs, after checking that no key lies beyond the task's duration. The spread always
 * spans the whole task, and the pairs are handed over unchanged as SpreadValues. The fee is
 * applied to the model after it is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using CurveInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.CurveInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalDiscreteEstimateService : IImportFullProposalDiscreteEstimateService
    {
        public ImportFullProposalEstimateResult Import(ImportFullProposalDiscreteEstimateInfo estimate, EntityId proposal)
        {
            if (estimate == null) { throw new ArgumentNullException(nameof(estimate)); }
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }

            // Only the largest key is checked: with Task.Duration 12, keys up to 12 pass, while a
            // key of 13 gives a Fail result instead of an exception.
            if (estimate.Values.Max(kv => kv.Key) > estimate.Task.Duration) { return ImportFullProposalEstimateResult.Factory.Fail(estimate, "Estimate outside of task"); }

            var spreadInfo = GetSpreadInfo(estimate);
            var model = ResourceEstimate.Factory.Import(new EntityId(estimate.Id), new EntityId(estimate.PBS.Id), new EntityId(estimate.Task.Id), new EntityId(estimate.Alias.Id),
                estimate.IsEquivalentHeads, spreadInfo, GetValues(estimate));
            // Fee is set through Update after the factory call, not passed into Import.
            model.Update(estimate.Fee);

            return ImportFullProposalEstimateResult.Factory.Success(model);
        }

        /// <summary>
        /// The spread always covers the whole task: offset 0 and duration equal to the task length,
        /// with the None method and amount 0.
        /// </summary>
        private static SpreadInfo GetSpreadInfo(ImportFullProposalDiscreteEstimateInfo estimate)
        {
            return SpreadInfo.Factory.Import(CurveInfo.Empty, SpreadMethod.None, 0,
                new Duration(new DurationValue(estimate.Task.Duration), new DurationOffset(0), new DurationConstraint(estimate.Task.Duration)));
        }

        /// <summary>
        /// Lazy iterator: estimate.Values is read only when the returned sequence is enumerated,
        /// each key becoming a SpreadValue's first argument and its value the second.
        /// </summary>
        private static IEnumerable<SpreadValue> GetValues(ImportFullProposalDiscreteEstimateInfo estimate)
        {
            foreach (var kv in estimate.Values)
            {
                yield return new SpreadValue(kv.Key, kv.Value);
            }
        }
    }
}
