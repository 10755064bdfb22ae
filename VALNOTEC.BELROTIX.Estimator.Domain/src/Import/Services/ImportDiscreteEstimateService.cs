/*
 * Builds a ResourceEstimate from an imported estimate whose figures are given as explicit
 * key/value pairs rather than spread by a method. It first checks that no key lies beyond the task
 * duration and returns a failed result instead of throwing. It then builds the entity from
 * GetSpreadInfo and GetValues, applies the fee and asks IVerifyResourceEstimateService whether an
 * equal estimate already exists. A duplicate throws; otherwise the entity is returned in a success
 * result, without being stored here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public sealed class ImportDiscreteEstimateService : IImportDiscreteEstimateService
    {
        // Constructors
        private readonly IServiceProvider provider;

        public ImportDiscreteEstimateService(IServiceProvider provider)
        {
            // A null provider is rejected at construction so ImportAsync can resolve the
            // verification service directly.
            this.provider = provider ?? throw new ArgumentNullException();
        }

        // Public methods
        public async Task<ImportEstimateResult> ImportAsync(
            DiscreteEstimateInfo estimate,
            EntityId proposal
            )
        {
            // Pre-conditions
            if (estimate == null) throw new ArgumentNullException(nameof(estimate));
            if (proposal == null) throw new ArgumentNullException(nameof(proposal));

            // Only the largest key is compared: with a task duration of 10, keys 0 to 10 pass,
            // while a key of 12 makes the import fail.
            if (estimate.Values.Max(kv => kv.Key) > estimate.Task.Duration)
            {
                // An out-of-range estimate is reported as a result value, whereas a duplicate at
                // the end raises an exception.
                return ImportEstimateResult.Factory.Fail(
                    estimate,
                    "Estimate outside of task"
                    );
            }

            // Create estimate entity
            var verificationService = this.provider.GetService<IVerifyResourceEstimateService>();
            // The spread uses an empty curve, the None method and zero amount with no offset,
            // spanning the whole task, because the actual figures come from the explicit values
            // below.
            var spreadInfo = GetSpreadInfo(estimate);
            var entity = ResourceEstimate.Factory.Import(
                new EntityId(estimate.Id),
                new EntityId(estimate.PBS.Id),
                new EntityId(estimate.Task.Id),
                new EntityId(estimate.Alias.Id),
                estimate.IsEquivalentHeads,
                spreadInfo,
                GetValues(estimate)
                );
            // The fee is set before the duplicate check, so the verified entity is the same one
            // returned.
            entity.Update(estimate.Fee);

            // Verify conditions
            var verification = await verificationService.IsDuplicatedAsync(entity);
            // The exception carries both the entity and the verification outcome.
            if (verification.IsDuplicated) throw new ResourceEstimateDuplicatedException(entity, verification);

            // Post-conditions
            return ImportEstimateResult.Factory.Success(entity);
        }

        // Private methods
        private static SpreadInfo GetSpreadInfo(DiscreteEstimateInfo estimate)
        {
            // Create SpreadInfo for the estimate
            return SpreadInfo.Factory.Create(
                CurveInfo.Empty,
                SpreadMethod.None,
                0,
                new Duration(
                    new DurationValue(estimate.Task.Duration),
                    new DurationOffset(0),
                    new DurationConstraint(estimate.Task.Duration)
                    )
                );
        }

        /// <summary>
        /// Lazy iterator that yields one SpreadValue per pair, in the order of estimate.Values,
        /// only when the sequence is enumerated.
        /// </summary>
        private static IEnumerable<SpreadValue> GetValues(DiscreteEstimateInfo estimate)
        {
            // Create SpreadValue list for the estimate
            foreach (var kv in estimate.Values)
            {
                yield return new SpreadValue(kv.Key, kv.Value);
            }
        }
    }
}
