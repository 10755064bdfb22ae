/*
 * Declares the asynchronous update of a travel estimate's day count.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateDaysService
    {
        /// <summary>
        /// days is a double, so fractional values are accepted by the signature.
        /// </summary>
        Task UpdateDaysAsync(TravelEstimate estimate, double days, EntityId proposalId);
    }
}
