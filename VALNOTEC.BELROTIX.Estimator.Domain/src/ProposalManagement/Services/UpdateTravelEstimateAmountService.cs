/*
 * Sets a travel estimate's total amount, rounded to a whole number, and refuses estimates with
 * conflicted data by throwing TravelEstimateConflictedDataException. If the estimate already has a
 * curve or uses the even spread method, only the amount changes. Otherwise the proposal's curve
 * library is loaded through the service provider, and the system curve with the standard name EVEN
 * is looked up. The amount is then set together with that curve and SpreadMethod.Even, so the
 * estimate leaves this method spread evenly.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateAmountService : IUpdateTravelEstimateAmountService
    {
        private IServiceProvider provider;

        public UpdateTravelEstimateAmountService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAmountAsync(TravelEstimate estimate, double amount, EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (estimate.HasConflictedData)
            {
                throw new TravelEstimateConflictedDataException(estimate);
            }

            if (estimate.HasCurve || estimate.Method == SpreadMethod.Even)
            {
                // The rounding is to zero decimals, so an amount of 1234.4 is stored as 1234.
                estimate.SetAmount(PPMath.Round(amount, 0));
            }
            else
            {
                var curveLibrary = await this.provider.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposal);

                var evenCurve = curveLibrary.GetCurveInfoBy(new CurveKey((StandardName)"EVEN", CurveType.System));

                // If the EVEN system curve is missing from this proposal's library, the call fails
                // before the estimate is touched.
                if (!evenCurve.HasValue)
                {
                    throw new CurveNotFoundException((StandardName)"EVEN");
                }

                estimate.SetAmount(PPMath.Round(amount, 0), evenCurve, SpreadMethod.Even);
            }
        }
    }
}
