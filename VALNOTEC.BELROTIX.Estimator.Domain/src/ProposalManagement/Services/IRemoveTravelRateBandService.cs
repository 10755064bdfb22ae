/*
 * Declares the removal of the rate band from a travel; it returns void, so the call runs
 * synchronously.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRemoveTravelRateBandService
    {
        void Remove(Travel travel);
    }
}
