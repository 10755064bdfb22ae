/*
 * Deletes multiple proposal breakdown structure activity feeds through
 * IProposalBreakdownStructureActivityRepository by reusing DeleteMultipleElementsService. The
 * EnsureCanDelete override has an empty body, so it neither consults the permission resolver nor
 * throws.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class DeleteMultiplePBSActivityFeedService :
		DeleteMultipleElementsService<ProposalBreakdownStructureActivityFeed, IProposalBreakdownStructureActivityRepository>,
		IDeleteMultiplePBSActivityFeedService
    {
		public DeleteMultiplePBSActivityFeedService(
			IProposalBreakdownStructureActivityRepository repository) : base(repository) { }

        protected override void EnsureCanDelete(
			Func<FeatureId, PermissionSet, bool> permissionResolver) { }
    }
}
