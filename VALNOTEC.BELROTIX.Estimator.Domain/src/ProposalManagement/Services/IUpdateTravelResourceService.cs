/*
 * Declares one async call taking a Travel and a resource EntityId, returning a Task with no result
 * value.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelResourceService
    {
        Task UpdateAsync(Travel travel, EntityId resource);
    }
}
