/*
 * Declares the asynchronous update of a proposal's timescale.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalTimescaleService
    {
        /// <summary>
        /// The timescale is passed as the Timescale type.
        /// </summary>
        Task UpdateAsync(Proposal proposal, Timescale timescale);
    }
}
