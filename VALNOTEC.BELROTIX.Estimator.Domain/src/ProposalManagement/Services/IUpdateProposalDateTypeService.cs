/*
 * Declares the asynchronous change of a proposal's date type.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.ProPricer.Data;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalDateTypeService
    {
        /// <summary>
        /// The date type is a TimeUnit value, not a type specific to proposals.
        /// </summary>
        Task UpdateAsync(Proposal proposal, TimeUnit dateType);
    }
}
