/*
 * Declares the removal of the indirect pool from one expense of a travel, with the expense given
 * by EntityId.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRemoveTravelExpenseIndirectPoolService
    {
        /// <summary>
        /// Remove returns a Task, so callers await it even though the name has no Async suffix.
        /// </summary>
        Task Remove(Travel travel, EntityId expense);
    }
}
