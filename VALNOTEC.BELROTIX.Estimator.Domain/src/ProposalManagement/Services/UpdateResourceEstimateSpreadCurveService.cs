/*
 * Assigns a spread curve and spread method to a resource estimate, resolving the curve through the
 * curve library of the given proposal. Load and None are rejected here; separate services assign
 * those methods. The resource alias is loaded to tell whether it is entered in hours, which
 * decides whether the equivalent-heads flag may be switched on.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using Estimator.SharedKernel;
    using Estimator.SharedKernel.ValueObjects;
    using Estimator.Domain.ProposalManagement.Model;
    using Task = System.Threading.Tasks.Task;


    public sealed class UpdateResourceEstimateSpreadCurveService : IUpdateResourceEstimateSpreadCurveService
    {
        private readonly IServiceProvider provider;


        public UpdateResourceEstimateSpreadCurveService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));


        public async Task UpdateAsync(ResourceEstimate estimate, CurveKey curveKey, Estimator.Data.Proposal.SpreadMethod method, EntityId proposal, bool isEquivalentHeads)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            

            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (curveKey == null)
            {
                throw new ArgumentNullException(nameof(curveKey));
            }

            if (method == Estimator.Data.Proposal.SpreadMethod.Load || method == Data.Proposal.SpreadMethod.None)
            {
                throw new InvalidOperationException("Invalid Spread Method");
            }

            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(estimate.Alias);
            bool isHours = (resourceAlias.Identity.RateBand?.InputType ?? resourceAlias.Identity.Resource.InputType) == "Hours";


            // A proposal with no curve library, or a key whose curve is not in it, ends with an
            // exception and leaves the estimate untouched.
            var curveLibrary = await provider.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposal);
            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposal);
            }

            var curveInfo = curveLibrary.GetCurveInfoBy(curveKey);
            if (!curveInfo.HasValue)
            {
                throw new CurveNotFoundException(curveKey.Name);
            }


            // When the flag really changes under this rule (off always, on only for hours), the
            // amount is reset to 0 together with the curve and method, and Assign is skipped. A
            // refused switch to equivalent heads falls through to Assign with the flag unchanged.
            if (estimate.IsEquivalentHeads != isEquivalentHeads)
            {
                if ((isEquivalentHeads && isHours) || !isEquivalentHeads)
                {
                    estimate.SetAmount(0, curveInfo, method);
                    estimate.UpdateEquivalentHeads(isEquivalentHeads);
                    return;
                }
            }

            estimate.Assign(curveInfo, method);
        }
    }
}
