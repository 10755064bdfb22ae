/*
 * Delegates to SpreadCalculationInfoStrategies, which picks a resource or travel strategy from the
 * container's estimate type and gathers that estimate's calculation info.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public class SpreadCalculationInfoService : ISpreadCalculationInfoService
    {
        private IServiceProvider provider;

        public SpreadCalculationInfoService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        
        /// <summary>
        /// isEquivalentHeads only affects resource estimates; the travel strategy ignores it.
        /// </summary>
        public async Task<SpreadCalculationInfo> GetSpreadCalculationInfo(ISpreadContainer container, bool isEquivalentHeads = false)
        {
            return await SpreadCalculationInfoStrategies.Create(provider, container).GetInfoAsync(isEquivalentHeads);
        }
    }
}
