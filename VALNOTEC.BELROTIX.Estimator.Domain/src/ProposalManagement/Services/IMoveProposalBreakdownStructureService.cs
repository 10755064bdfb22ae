/*
 * Declares asynchronous operations on proposal breakdown structure elements.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IMoveProposalBreakdownStructureService
    {
        /// <summary>
        /// Moves the element under the given new parent.
        /// </summary>
        Task MoveAsync(ProposalBreakdownStructure element, ProposalBreakdownStructure newParent);

        /// <summary>
        /// Makes the element a root, so it needs no parent argument.
        /// </summary>
        Task MakeRootAsync(ProposalBreakdownStructure element);
    }
}
