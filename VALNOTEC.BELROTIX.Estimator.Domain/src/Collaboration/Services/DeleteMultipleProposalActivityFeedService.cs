/*
 * Deletes multiple proposal activity feeds through IProposalActivityRepository by reusing
 * DeleteMultipleElementsService. The EnsureCanDelete override has an empty body, so it ignores the
 * permission resolver and never throws.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class DeleteMultipleProposalActivityFeedService :
		DeleteMultipleElementsService<ProposalActivityFeed, IProposalActivityRepository>,
		IDeleteMultipleProposalActivityFeedService
    {
		public DeleteMultipleProposalActivityFeedService(
			IProposalActivityRepository repository) : base(repository) { }

        protected override void EnsureCanDelete(
			Func<FeatureId, PermissionSet, bool> permissionResolver) { }
    }
}
