/*
 * Specializes the generic DeleteMultipleElementsService base for proposal templates, handing it
 * the template repository it was constructed with.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public sealed class DeleteMultipleProposalTemplateService
        : DeleteMultipleElementsService<ProposalTemplate, IProposalTemplateRepository>, IDeleteMultipleProposalTemplateService
    {
        /// <summary>
        /// The repository goes straight to the base class; this class keeps no copy of its own.
        /// </summary>
        public DeleteMultipleProposalTemplateService(IProposalTemplateRepository templateRepository)
                : base(templateRepository)
        {
        }

        protected override void EnsureCanDelete(Func<FeatureId, PermissionSet, bool> permissionResolver)
        {
        }
    }
}
