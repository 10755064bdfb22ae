/*
 * Declares the contract for deleting a batch of elements, each identified by an EntityId, and
 * reporting the outcome as a BatchDomainResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IDeleteMultipleElementsService
    {
        /// <summary>
        /// The permission resolver takes a FeatureId and a PermissionSet and answers yes or no; it
        /// defaults to null, so callers may leave it out.
        /// </summary>
        Task<BatchDomainResult> DeleteAsync(IEnumerable<EntityId> elements, System.Func<FeatureId, PermissionSet, bool> permissionResolver = null);
    }
}
