/*
 * Declares a batch move described by MoveElementsInfo that returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IMoveMultipleElementsService
    {
        /// <summary>
        /// The permission resolver is optional and defaults to null when it is left out.
        /// </summary>
        Task<BatchDomainResult> MoveAsync(MoveElementsInfo info, System.Func<FeatureId, PermissionSet, bool> permissionResolver = null);
    }
}
