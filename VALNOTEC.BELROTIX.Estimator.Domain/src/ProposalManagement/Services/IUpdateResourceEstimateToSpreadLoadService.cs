/*
 * Declares the asynchronous switch of a resource estimate to the load spread.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceEstimateToSpreadLoadService
    {
        /// <summary>
        /// isEquivalentHeads comes before the proposal EntityId here.
        /// </summary>
        Task UpdateAsync(ResourceEstimate estimate, bool isEquivalentHeads, EntityId proposal);
    }
}
