/*
 * Declares the asynchronous update of the PBSName held in a proposal's general info.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalBreakdownStructureNameService
    {
        /// <summary>
        /// It takes ProposalGeneralInfo rather than the Proposal itself.
        /// </summary>
        Task UpdateAsync(ProposalGeneralInfo generalInfo, PBSName name);
    }
}
