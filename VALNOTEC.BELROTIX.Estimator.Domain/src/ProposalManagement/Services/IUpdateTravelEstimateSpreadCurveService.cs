/*
 * Declares one async call taking a TravelEstimate, a CurveKey, a SpreadMethod from the data layer
 * and a proposal EntityId, returning a plain Task.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateSpreadCurveService
    {
        Task UpdateAsync(TravelEstimate estimate, CurveKey curveKey, SpreadMethod method, EntityId proposalId);
    }
}
