/*
 * Declares one async call on a Travel taking a field definition EntityId and then its value
 * EntityId.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelLocalFieldService
    {
        Task UpdateAsync(Travel travel, EntityId definition, EntityId value);
    }
}
