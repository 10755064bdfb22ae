/*
 * Declares the asynchronous update of the TaskIdName held in a proposal's general info.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalTaskIdNameService
    {
        Task UpdateAsync(ProposalGeneralInfo generalInfo, TaskIdName name);
    }
}
