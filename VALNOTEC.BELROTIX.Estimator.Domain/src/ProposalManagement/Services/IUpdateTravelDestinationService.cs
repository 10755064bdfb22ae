/*
 * Declares the asynchronous change of a travel's destination within a proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelDestinationService
    {
        /// <summary>
        /// The proposal is passed as an object, while the destination is passed by EntityId.
        /// </summary>
        Task UpdateAsync(Proposal proposal, Travel travel, EntityId destination);
    }
}
