/*
 * Declares the asynchronous update of a proposal's fiscal start month.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalFiscalStartMonthService
    {
        /// <summary>
        /// The month is passed as the FiscalStartMonth type, not as a plain number.
        /// </summary>
        Task UpdateAsync(Proposal proposal, FiscalStartMonth fiscalStartMonth);
    }
}
