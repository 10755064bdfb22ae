/*
 * Declares the asynchronous renaming of a proposal breakdown structure element.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateProposalBreakdownStructureService
    {
        /// <summary>
        /// The new name is an ElementName value object.
        /// </summary>
        Task RenameAsync(ProposalBreakdownStructure element, ElementName newName);
    }
}
