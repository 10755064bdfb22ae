/*
 * Declares a strategy that produces SpreadCalculationInfo asynchronously, with the
 * equivalent-heads flag as its only input.
 */
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISpreadCalculationInfoStrategy
    {
        Task<SpreadCalculationInfo> GetInfoAsync(bool isEquivalentHeads);
    }
}
