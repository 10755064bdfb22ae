/*
 * Declares one async call on a Travel taking three EntityId values in fixed order: expense, field
 * definition, then value.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelExpenseLocalFieldService
    {
        Task UpdateAsync(Travel travel, EntityId expense, EntityId definition, EntityId value);
    }
}
