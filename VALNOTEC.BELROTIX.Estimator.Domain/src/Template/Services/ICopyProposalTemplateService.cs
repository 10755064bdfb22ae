/*
 * Builds a DomainEvent array synchronously from a User, the source and target ProposalTemplate and
 * the CopyTemplateResult sequence, the type IProposalTemplateRepository.Copy yields, so the
 * repository copy comes first.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public interface ICopyProposalTemplateService
    {
        DomainEvent[] GenerateCopyDomainEvents(User user, ProposalTemplate sourceProposal,
            ProposalTemplate targetProposal, IEnumerable<CopyTemplateResult> results);
    }
}
