/*
 * Declares the asynchronous update of a resource estimate's amount.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceEstimateAmountService
    {
        /// <summary>
        /// The proposal is passed by EntityId, and isEquivalentHeads is a required flag.
        /// </summary>
        Task UpdateAmountAsync(ResourceEstimate estimate, double amount, EntityId proposal, bool isEquivalentHeads);
    }
}
