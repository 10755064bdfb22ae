/*
 * Sets a resource estimate's amount after checking its inputs, resolving the repositories from the
 * service provider at call time. It first aligns the estimate's equivalent-heads flag with the
 * request where the resource allows it, then stores the amount. An estimate that has no curve and
 * is not Repeating also gets the proposal's system EVEN curve and the Even method, so it keeps the
 * rule SpreadResourceService checks: non-Repeating spreads have a curve.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceEstimateAmountService : IUpdateResourceEstimateAmountService
    {
        private readonly IServiceProvider provider;

        public UpdateResourceEstimateAmountService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        public async Task UpdateAmountAsync(ResourceEstimate estimate, double amount, EntityId proposal, bool isEquivalentHeads)
        {
            #region [ Input Validation ]
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            // An estimate with conflicted values is refused before any repository is read.
            if (estimate.HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(estimate);
            }
            #endregion

            var resource = await this.provider.GetService<IResourceAliasRepository>().FindByAsync(estimate.Alias);
            // When the resource has a rate band, the rate band's input type takes precedence over
            // the resource's own.
            var isHoursResource = (string)(resource.Identity.RateBand?.InputType ?? resource.Identity.Resource.InputType) == "Hours";
            // Switching equivalent heads on is allowed only for an hours resource, switching it
            // off is always allowed, and an unchanged flag is left alone.
            if (estimate.IsEquivalentHeads != isEquivalentHeads && ((isEquivalentHeads && isHoursResource) || !isEquivalentHeads))
            {
                estimate.UpdateEquivalentHeads(isEquivalentHeads);
            }

            if (estimate.HasCurve || estimate.Method == SpreadMethod.Repeating)
            {
                estimate.SetAmount(amount);
                return;
            }
            else
            {
                var repo = this.provider.GetService<ICurveLibraryRepository>();
                var library = await repo.FindByProposalAsync(proposal);

                var key = new CurveKey((StandardName)"EVEN", CurveType.System);
                var evenSystemCurve = library.GetCurveInfoBy(key);
                // A library without the system EVEN curve raises an error rather than leaving the
                // estimate without a curve.
                if (!evenSystemCurve.HasValue)
                {
                    throw new CurveNotFoundException((StandardName)"EVEN");
                }

                estimate.SetAmount(amount, evenSystemCurve, SpreadMethod.Even);
                return;
            }
        }
    }
}
