/*
 * Declares the asynchronous update of a travel estimate's period.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateDurationService
    {
        /// <summary>
        /// The parameter proposalId is typed Proposal, so callers pass the proposal object.
        /// </summary>
        Task UpdatePeriodAsync(TravelEstimate estimate, Period period, Proposal proposalId);
    }
}
