/*
 * Same shape as the local field contract: a Travel plus expense, definition and value EntityId
 * values, returning a plain Task.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelExpenseResourceFieldService
    {
        Task UpdateAsync(Travel travel, EntityId expense, EntityId definition, EntityId value);
    }
}
