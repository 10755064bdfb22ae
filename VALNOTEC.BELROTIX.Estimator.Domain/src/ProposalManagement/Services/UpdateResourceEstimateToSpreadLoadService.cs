/*
 * Switches a resource estimate to the Load spread method and may change its equivalent-heads flag,
 * setting the amount to 0 when the flag does change.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using Estimator.SharedKernel;
    using Estimator.SharedKernel.ValueObjects;
    using Estimator.Domain.ProposalManagement.Model;
    using Task = System.Threading.Tasks.Task;

    public sealed class UpdateResourceEstimateToSpreadLoadService : IUpdateResourceEstimateToSpreadLoadService
    {
        private readonly IServiceProvider provider;


        public UpdateResourceEstimateToSpreadLoadService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));


        public async Task UpdateAsync(ResourceEstimate estimate, bool isEquivalentHeads, EntityId proposal)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(estimate.Alias);
            bool isHours = (resourceAlias.Identity.RateBand?.InputType ?? resourceAlias.Identity.Resource.InputType) == "Hours";

            // The Load method is assigned before the flag check, so it applies even when the flag
            // switch is refused.
            estimate.AssignLoadMethod();

            
            if (estimate.IsEquivalentHeads != isEquivalentHeads)
            {
                // Example: a resource not entered in hours asked to switch on equivalent heads
                // keeps its flag and amount; switching off always zeroes the amount.
                if ((isEquivalentHeads && isHours) || !isEquivalentHeads)
                {
                    estimate.SetAmount(0);
                    estimate.UpdateEquivalentHeads(isEquivalentHeads);
                }
            }
        }
    }
}
