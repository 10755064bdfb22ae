/*
 * Declares the asynchronous removal of a local field from a travel.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRemoveTravelLocalFieldService
    {
        /// <summary>
        /// The field is named by its definition's EntityId.
        /// </summary>
        Task RemoveAsync(Travel travel, EntityId definition);
    }
}
