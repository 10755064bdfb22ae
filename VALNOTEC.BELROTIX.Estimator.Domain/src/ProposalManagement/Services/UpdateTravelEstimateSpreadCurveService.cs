/*
 * Assigns a spread curve from the proposal's curve library to a travel estimate, together with the
 * spread method. Arguments are checked first. The curve library repository is then resolved from
 * the service provider, the proposal's library is loaded, and the curve is looked up by key. A
 * missing library or curve throws its own exception before the estimate is touched. The estimate
 * is changed only in memory, since nothing here saves it.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateSpreadCurveService : IUpdateTravelEstimateSpreadCurveService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelEstimateSpreadCurveService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async System.Threading.Tasks.Task UpdateAsync(
            TravelEstimate estimate,
            CurveKey curveKey,
            SpreadMethod method,
            EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (curveKey == null)
            {
                throw new ArgumentNullException(nameof(curveKey));
            }

            // None and Load are rejected because this path always assigns a library curve.
            if (method == SpreadMethod.None || method == SpreadMethod.Load)
            {
                throw new InvalidOperationException("Invalid Spread Method");
            }

            // The repository is resolved from the provider on each call rather than held by the
            // service.
            var curveLibraryRepository = this.provider.GetService<ICurveLibraryRepository>();
            var library = await curveLibraryRepository.FindByProposalAsync(proposalId);

            if (library == null)
            {
                throw new CurveLibraryDataNotFoundException(proposalId);
            }

            var curveInfo = library.GetCurveInfoBy(curveKey);

            // A result without a value means no curve in the library matched the key, and the
            // exception reports the key's name.
            if (curveInfo.HasValue == false)
            {
                throw new CurveNotFoundException(curveKey.Name);
            }

            // Assignment happens only after every check has passed, so a failed call leaves the
            // estimate's curve and method unchanged.
            estimate.Assign(curveInfo, method);
        }
    }
}
