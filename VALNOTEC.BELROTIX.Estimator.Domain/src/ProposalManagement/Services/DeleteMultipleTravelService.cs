using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// A domain service used to delete travels.
    /// </summary>
    public sealed class DeleteMultipleTravelService : DeleteMultipleElementsService<Travel, ITravelRepository>,
                                                      IDeleteMultipleTravelService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteMultipleTravelService"/> type.
        /// </summary>
        /// <param name="repository">The <see cref="Travel"/> repository instance.</param>
        public DeleteMultipleTravelService(ITravelRepository repository) : base(repository)
        {
        }

        /// <inheritdoc/>
        protected override void EnsureCanDelete(System.Func<FeatureId, PermissionSet, bool> permissionResolver)
        {
            // Deleting travels needs delete permission on the travel feature; any single check
            // failure stops the whole multiple delete before anything is removed.
            if (permissionResolver == null || !permissionResolver(FeatureId.Travels, PermissionSet.Delete))
            {
                throw new EstimatorActivityForbiddenException();
            }
        }
    }
}
