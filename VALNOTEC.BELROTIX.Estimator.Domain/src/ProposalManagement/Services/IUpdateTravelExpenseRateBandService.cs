/*
 * Declares one async call on a Travel taking an expense EntityId and then a rate band EntityId; no
 * value is returned.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelExpenseRateBandService
    {
        Task UpdateAsync(Travel travel, EntityId expense, EntityId rateBand);
    }
}
