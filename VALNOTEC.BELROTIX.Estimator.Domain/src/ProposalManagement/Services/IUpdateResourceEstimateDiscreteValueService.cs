/*
 * Declares the asynchronous update of one discrete value of a resource estimate.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceEstimateDiscreteValueService
    {
        /// <summary>
        /// position picks the slot and startDate gives the period; value is nullable, so null is a
        /// legal argument.
        /// </summary>
        Task UpdateAsync(ResourceEstimate estimate, EntityId proposalId, Period startDate, int position, double? value, bool isEquivalentHeads);
    }
}
