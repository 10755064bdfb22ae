/*
 * Declares the asynchronous update of a proposal's duration.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalDurationService
    {
        /// <summary>
        /// The new duration is passed as a DurationValue value object.
        /// </summary>
        Task UpdateAsync(Proposal proposal, DurationValue duration);
    }
}
