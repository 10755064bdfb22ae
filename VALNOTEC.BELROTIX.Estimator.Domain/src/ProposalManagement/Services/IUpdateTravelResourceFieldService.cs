/*
 * Declares one async call on a Travel taking a definition EntityId then a value EntityId,
 * mirroring the local field contract.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelResourceFieldService
    {
        Task UpdateAsync(Travel travel, EntityId definition, EntityId value);
    }
}
