/*
 * Declares the asynchronous building of SpreadCalculationInfo for any ISpreadContainer.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISpreadCalculationInfoService
    {
        /// <summary>
        /// isEquivalentHeads defaults to false when it is left out.
        /// </summary>
        Task<SpreadCalculationInfo> GetSpreadCalculationInfo(ISpreadContainer container, bool isEquivalentHeads = false);
    }
}
