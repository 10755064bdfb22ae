/*
 * Declares one async call on a Travel taking an expense EntityId followed by a resource EntityId,
 * returning a plain Task.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelExpenseResourceService
    {
        Task UpdateAsync(Travel travel, EntityId expense, EntityId resource);
    }
}
