/*
 * Declares the asynchronous renaming of a proposal to a new ProposalName value object.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRenameProposalService
    {
        Task RenameAsync(Proposal proposal, ProposalName newName);
    }
}
