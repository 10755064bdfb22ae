/*
 * Specializes the generic multiple-delete service for task activity feeds held in a task activity
 * repository. Its EnsureCanDelete override has an empty body, so it neither calls the permission
 * resolver nor throws.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class DeleteMultipleTaskActivityFeedService : DeleteMultipleElementsService<TaskActivityFeed, ITaskActivityRepository>, IDeleteMultipleTaskActivityFeedService
    {
        public DeleteMultipleTaskActivityFeedService(ITaskActivityRepository repository)
            : base(repository)
        {
        }


        protected override void EnsureCanDelete(Func<FeatureId, PermissionSet, bool> permissionResolver)
        {
        }
    }
}
