/*
 * Declares one async call taking a Travel and an indirect pool EntityId, with no expense argument,
 * unlike the per-expense contract.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelIndirectPoolService
    {
        Task UpdateAsync(Travel travel, EntityId indirectPool);
    }
}
