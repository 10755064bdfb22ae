/*
 * Declares one async call taking a Travel and a rate band EntityId; the returned Task carries no
 * value.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelRateBandService
    {
        Task UpdateAsync(Travel travel, EntityId rateBand);
    }
}
