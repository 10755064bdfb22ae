/*
 * Declares one async call on a Travel taking two EntityId values in fixed order: the expense, then
 * the indirect pool.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelExpenseIndirectPoolService
    {
        Task UpdateAsync(Travel travel, EntityId expense, EntityId indirectPool);
    }
}
