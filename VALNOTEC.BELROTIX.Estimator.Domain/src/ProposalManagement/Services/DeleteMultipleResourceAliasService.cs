/*
 * Deletes several resource aliases through the shared multi-element deletion base, which supplies
 * the deletion itself; this class adds only the permission rule.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DeleteMultipleResourceAliasService : DeleteMultipleElementsService<ResourceAlias, IResourceAliasRepository>, IDeleteMultipleResourceAliasService
    {
        public DeleteMultipleResourceAliasService(IResourceAliasRepository repository) : base(repository)
        {
        }

        protected override void EnsureCanDelete(Func<FeatureId, PermissionSet, bool> permissionResolver)
        {
            // A missing resolver counts as no permission; deletion goes ahead only when the
            // resolver grants Delete on the Resources feature.
            if(permissionResolver == null || !permissionResolver(FeatureId.Resources, PermissionSet.Delete))
                throw new EstimatorActivityForbiddenException();
        }
    }
}
