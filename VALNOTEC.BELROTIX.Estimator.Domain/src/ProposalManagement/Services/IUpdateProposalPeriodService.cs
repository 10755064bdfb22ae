/*
 * Declares the asynchronous update of a proposal's period.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalPeriodService
    {
        /// <summary>
        /// The period is passed as a Period value object.
        /// </summary>
        Task UpdateAsync(Proposal proposal, Period period);
    }
}
