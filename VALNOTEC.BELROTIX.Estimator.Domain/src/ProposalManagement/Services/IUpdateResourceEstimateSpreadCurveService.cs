/*
 * Declares the asynchronous change of a resource estimate's spread curve and spread method.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceEstimateSpreadCurveService
    {
        /// <summary>
        /// Curve and method are set in one call, together with the proposal id and the
        /// isEquivalentHeads flag.
        /// </summary>
        Task UpdateAsync(ResourceEstimate estimate, CurveKey curve, SpreadMethod method, EntityId proposal, bool isEquivalentHeads);
    }
}
