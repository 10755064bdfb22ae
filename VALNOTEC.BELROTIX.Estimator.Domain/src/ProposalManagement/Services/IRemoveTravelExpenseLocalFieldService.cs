/*
 * Declares the asynchronous removal of a local field from one expense of a travel.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRemoveTravelExpenseLocalFieldService
    {
        /// <summary>
        /// Both the expense and the field definition are identified by EntityId within the given
        /// travel.
        /// </summary>
        Task RemoveAsync(Travel travel, EntityId expense, EntityId definition);
    }
}
