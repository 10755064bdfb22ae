/*
 * Deletes several proposals through the generic DeleteMultipleElementsService, bound to the
 * proposal repository. Its permission hook is overridden with an empty body, so it adds no check
 * of its own.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DeleteMultipleProposalService : DeleteMultipleElementsService<Proposal, IProposalRepository>, IDeleteMultipleProposalService
    {
        public DeleteMultipleProposalService(IProposalRepository proposalRepository) : base(proposalRepository)
        {
        }

        protected override void EnsureCanDelete(Func<FeatureId, PermissionSet, bool> permissionResolver)
        {
        }
    }
}
